/*
 * Describes a lighting group by its id, name, actuator and command type, selection, level and
 * colour temperature. NullGroup stands for no group, with Id set to Invalid.
 */
namespace Syrovio.Bt.Core.Models
{
    using Enums;
    using Exceptions;
    using System;

    public class Group
    {
        public GroupIdType Id { get; set; }

        public string Name { get; set; }

        public bool IsNameDefault { get; set; }

        public ActuatorType Type { get; set; }

        public CommandsType CommandType { get; set; }

        public bool IsSelected { get; set; }

        public byte LightLevel { get; set; }

        public ushort ColorTemperature { get; set; }
    }

    public class NullGroup : Group
    {
        public NullGroup()
        {
            this.Id = GroupIdType.Invalid;
        }
    }
}
