/*
 * SQLite-mapped scene tied to one controller, holding a name, a TwLevel, a LightLevel and an
 * Index; the IsControllerScene flag lives only in memory.
 */
namespace Syrovio.Xamarin.Core.Models.App
{
    using System;

    using ControllerCommunication.Controller;

    using SQLite;

    using SQLiteNetExtensions.Attributes;

    public class Scene
    {
        public Scene()
        {
        }

        public Scene(bool isControllerScene)
             : this()
        {
            this.IsControllerScene = isControllerScene;
        }

        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// ControllerId and Name together form the unique index UniqueNamePerController, so a name
        /// may repeat across controllers but not within one; SQLite rejects a duplicate pair.
        /// </summary>
        [Indexed(Name = "UniqueNamePerController", Order = 1, Unique = true)]
        [ForeignKey(typeof(ControllerInfo))]
        public Guid ControllerId { get; set; }

        /// <summary>
        /// Not stored, so rows loaded from the database get false from the parameterless
        /// constructor.
        /// </summary>
        [Ignore]
        public bool IsControllerScene { get; set; }

        [Indexed(Name = "UniqueNamePerController", Order = 2, Unique = true)]
        [NotNull]
        public string Name { get; set; }

        public ushort TwLevel { get; set; }
        public byte LightLevel { get; set; }

        public byte Index { get; set; }

        /// <summary>
        /// Copies every field, including Id and the unstored flag; all are value types or strings,
        /// so the clone shares no mutable state with the source.
        /// </summary>
        public Scene Clone()
        {
            return new Scene(this.IsControllerScene)
                       {
                           Id = this.Id,
                           Name = this.Name,
                           Index = this.Index,
                           TwLevel = this.TwLevel,
                           LightLevel = this.LightLevel,
                           ControllerId = this.ControllerId
                       };
        }
    }
}
