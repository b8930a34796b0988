using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.LiveData
{
    /// <summary>
    /// This is a short parameter.
    /// Reflects the current HCL state of the Controller.
    /// It was a one-byte answer packet, now it is a 4-byte answer packet but we are still 
    /// only interested in the first byte.
    /// </summary>
    public class ControllerHclState : PcsParameter<byte[]>
    {
        #region ialp2014

        public ControllerHclState(IPcsParameterHandler parameterHandler)
            : base(new ParameterMetaData(
                TopicIds.LiveData,
                17,
                PropertyType.Short,
                nameof(ControllerHclState)), parameterHandler, new byte[4])
        {
            //nothing to add
        }

        public ControllerCommunicationState GetControllerStatus()
        {
            //check the status of the controller
            return Data[0] == 0
                ? ControllerCommunicationState.ControllerCanAcceptCommands
                : ControllerCommunicationState.ControllerBusy;
        }

        /// <summary>
        /// Get the foreground state for the given group.
        /// </summary>
        /// <param name="groupId">Group to check</param>
        public HclForegroundState GetHclForegroundGroupState(GroupIdType groupId)
        {
            return (this.Data[1] & groupId.ToBitmask()) == groupId.ToBitmask()
                ? HclForegroundState.Run
                : HclForegroundState.Suspended;
        }

        /// <summary>
        /// Get the foreground states of all groups.
        /// </summary>
        public HclAllForegroundStates GetHclForegroundStates()
        {
            return (HclAllForegroundStates)this.Data[1];
        }

        /// <summary>
        /// Set the foreground state for the given group.
        /// </summary>
        /// <param name="groupId">Group id</param>
        /// <param name="state">Foreground state of the group</param>
        public void SetHclForegroundState(GroupIdType groupId, HclForegroundState state)
        {
            if (HclForegroundState.Run == state)
            {
                Data[1] |= groupId.ToBitmask();
            }
            else
            {
                Data[1] &= (byte)~groupId.ToBitmask();
            }
        }

        /// <summary>
        /// Get the timer state for the given group.
        /// </summary>
        /// <param name="groupId">Group to check</param>
        public TimerActiveState GetTimerState(GroupIdType groupId)
        {
            return (this.Data[2] & groupId.ToBitmask()) == groupId.ToBitmask()
                ? TimerActiveState.Active
                : TimerActiveState.NotActive;
        }

        #endregion

    }
}
