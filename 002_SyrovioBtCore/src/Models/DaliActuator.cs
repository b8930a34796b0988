/*
 * Describes one addressed DALI device as an IFieldActuator: its id, group, actuator type and its
 * new and selected flags. FieldDeviceManager fills it in from the address bitmask data.
 */
namespace Syrovio.Bt.Core.Models
{
    using Newtonsoft.Json;

    using global::Syrovio.Bt.Core.Contracts;
    using global::Syrovio.Bt.Core.Models.Enums;

    public class DaliActuator : IFieldActuator
    {
        public int Id { get; set; }

        public GroupIdType GroupId { get; set; }

        public bool IsNew { get; set; }

        public ActuatorType Type { get; set; }

        public bool IsSelected { get; set; }
    }
}
