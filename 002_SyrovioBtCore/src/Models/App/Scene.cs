/*
 * Models a stored light scene. SceneBase carries the id, the owning controller, the unique name
 * and the index, and Scene adds a single light level, a tunable-white level and a fade time.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;

namespace Syrovio.Bt.Core.Models.App
{
    public class Scene : SceneBase
    {
        public Scene()
        {
        }

        public Scene(bool isControllerScene) : base(isControllerScene)
        {
        }

        public ushort TwLevel { get; set; }
        public byte LightLevel { get; set; }
        public byte FadeInTimeInS { get; set; }

        /// <summary>
        /// IsControllerScene goes through the constructor because it is not a column. Every other
        /// value is a plain copy.
        /// </summary>
        public Scene Clone() => new Scene(IsControllerScene)
        {
            Id = Id,
            Name = Name,
            Index = Index,
            TwLevel = TwLevel,
            LightLevel = LightLevel,
            FadeInTimeInS = FadeInTimeInS,
            ControllerId = ControllerId
        };
    }

    public class SceneBase
    {
        public SceneBase()
        {
        }

        public SceneBase(bool isControllerScene) : this()
        {
            IsControllerScene = isControllerScene;
        }

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// Together with Name this forms one composite unique index, so a controller cannot have
        /// two scenes with the same name, while different controllers may reuse a name.
        /// </summary>
        [Indexed(Name = "UniqueNamePerController", Order = 1, Unique = true),
         ForeignKey(typeof(ControllerCommunication.Controller.ControllerInfo))]
        public Guid ControllerId { get; set; }

        [Indexed(Name = "UniqueNamePerController", Order = 2, Unique = true), NotNull]
        public string Name { get; set; }

        /// <summary>
        /// Not stored, so every scene loaded from the database has it set to false.
        /// </summary>
        [Ignore]
        public bool IsControllerScene { get; set; }

        public byte Index { get; set; }
    }
}
