/*
 * A serializable scene record holding an id, a name, a fade time, and four light levels and four
 * colour temperatures. Value equality covers all of these fields. The hash code mixes the same
 * fields so equal scenes hash alike, and the operators route through this equality.
 */
using System.Runtime.Serialization;

namespace Syrovio.Bt.Core.Models
{
    /// <summary>
    /// Scene containing 4 lists of light levels and color temperature
    /// </summary>
    [DataContract(Name = "SceneModel", Namespace = "http://schemas.syrovio.com/2017/03/LUXeye")]
    public class SceneModel
    {
        [DataMember]
        public byte Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public byte FadeInTimeInS { get; set; }

        [DataMember]
        public ushort[] ColorTemperatures { get; set; }

        [DataMember]
        public byte[] LightLevels { get; set; }

        /// <summary>
        /// The arrays are created with four entries because Equals and GetHashCode index positions
        /// 0 to 3 unconditionally.
        /// </summary>
        public SceneModel()
        {
            Name = "";
            FadeInTimeInS = 0x00;
            ColorTemperatures = new ushort[4];
            LightLevels = new byte[4];
        }

        public bool Equals(SceneModel other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Only the first four entries are compared, and both scenes need at least four in each
            // array or indexing throws.
            for (int i = 0; i < 4; i++)
            {
                if (ColorTemperatures[i] != other.ColorTemperatures[i]) return false;
                if (LightLevels[i] != other.LightLevels[i]) return false;
            }

            return Id == other.Id && Name == other.Name && FadeInTimeInS == other.FadeInTimeInS;
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is SceneModel && Equals((SceneModel)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Each step multiplies by 397 and XORs in the next field; unchecked lets the
                // product wrap instead of throwing on overflow. A null Name contributes 0.
                int hashCode = Id;
                hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ FadeInTimeInS.GetHashCode();
                for (int i = 0; i < 4; i++)
                {
                    hashCode = (hashCode * 397) ^ ColorTemperatures[i].GetHashCode();
                }

                for (int i = 0; i < 4; i++)
                {
                    hashCode = (hashCode * 397) ^ LightLevels[i].GetHashCode();
                }

                return hashCode;
            }
        }

        public static bool operator ==(SceneModel left, SceneModel right)
        {
            // Resolves to the static object.Equals, which handles null and same-reference cases
            // before calling the overridden Equals, so the operator does not recurse.
            return Equals(left, right);
        }

        public static bool operator !=(SceneModel left, SceneModel right)
        {
            return !Equals(left, right);
        }
    }
}
