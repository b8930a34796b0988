/*
 * A serializable list of scenes compared by value: two Scenes are equal when their lists have the
 * same length and hold equal scenes in the same order.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Syrovio.Bt.Core.Models
{
    [DataContract(Name = "Scenes", Namespace = "http://schemas.syrovio.com/2017/03/LUXeye")]
    [KnownType(typeof(SceneModel))]
    public class Scenes
    {
        [DataMember]
        public List<SceneModel> ControllerSceneList { get; set; }

        public Scenes()
        {
            ControllerSceneList = new List<SceneModel>();
        }

        public bool Equals(Scenes other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Lists of different length differ at once; with equal length, each pair at the same
            // index is compared with SceneModel's value operator, so order matters.
            if (ControllerSceneList.Count != other.ControllerSceneList.Count) return false;
            for (int i = 0; i < ControllerSceneList.Count; i++)
            {
                if (ControllerSceneList[i] != other.ControllerSceneList[i]) return false;
            }

            return true;
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is Scenes && Equals((Scenes)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // An empty list hashes to 0; each scene's hash is folded in order, matching the
                // order-sensitive equality.
                int hashCode = 0;
                foreach (SceneModel scene in ControllerSceneList)
                {
                    hashCode = (hashCode * 397) ^ scene.GetHashCode();
                }

                return hashCode;
            }
        }

        public static bool operator ==(Scenes left, Scenes right)
        {
            // Null-safe: two nulls compare equal, and one null against a value compares unequal.
            return Equals(left, right);
        }

        public static bool operator !=(Scenes left, Scenes right)
        {
            return !Equals(left, right);
        }
    }
}
