/*
 * Describes an actuator by id, group, type, and new and selected flags.
 */
using Syrovio.Bt.Core.Models.Enums;

namespace Syrovio.Bt.Core.Contracts
{
    public interface IFieldActuator
    {
        int Id { get; set; }
        GroupIdType GroupId { get; set; }
        bool IsNew { get; set; }
        ActuatorType Type { get; set; }
        bool IsSelected { get; set; }
    }
}
