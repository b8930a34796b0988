using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ViewModels.Mucota
{
    /// <summary>
    /// Model patterns defining the base behavior for all type of actions
    /// For Controllers and for LEDsets actions the implementation will be different
    /// Actions will be grouped into a List, UI manages the list
    /// Inside this list the actiona are prioritized, so for LEDset - Controller updatings
    /// the UI will execute the actions in this order
    /// </summary>
    public class MucotaActionModel
    {
        /// <summary>
        /// The type of actions to be executed. 
        /// The type will define the description and title of the action.
        /// The execution algorithm will be defined insde the action
        /// </summary>
        public enum ActionTypes  
        {
            ResetToFactoryDefault,
            SetAdminPassword,
            SetUserPassword,
            UpgradeFw,
            UploadConfigurations,
            SynchronizeRTC,
            EnableLr,
            UseAddressOfDrivers,
            UseColorTempInfoOfDrivers,
        }
        /// <summary>
        /// The state of the action. think about the terminated in success, transient si execution stae,
        /// and undefined when not execued.
        /// </summary>
        public enum ActionStates  
        {
            Undefined,
            Ready,
            InExecution,
            Completed
        }
        /// <summary>
        /// The result of the action execution
        /// </summary>
        public enum ActionResults
        {
            None,
            Skipped,
            Done,
            Failed,
            Aborted
        }
        /// <summary>
        /// Used for UI display goals, automatic associated to the type of action
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Used for  UI display goals, automatic associated to the type of action
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Priority of the action execution, defining the order the action should be executed.
        /// Greater value - highest priority
        /// </summary>
        public int Priority { get; set; }

        /// <summary>
        /// The type of action to be executed
        /// </summary>
        public ActionTypes ActionType
        {
            get
            {
                return _actionType;
            }
            set
            {
                if (value != _actionType || Title == null)
                {
                    _actionType = value;
                    UpdateTexts();
                }
            }
        }

        /// <summary>
        /// The state of the action
        /// </summary>
        public ActionStates State
        {
            get
            {
                return _state;
            }
            set
            {
                if (value != _state)
                {
                    _state = value;
                    UpdateState();
                }
            }
        }

        /// <summary>
        /// To setup the termination state of the action
        /// - Aborted
        /// - Skipped
        /// - Done
        /// - Failed
        /// </summary>
        public ActionResults Result
        {
            get
            {
                return _result;
            }
            set
            {
                if (value != _result)
                {
                    _result = value;
                }
            }
        }

        ActionTypes _actionType;

        ActionStates _state;

        ActionResults _result;

        /// <summary>
        /// Generic constructor for an action, the control 
        /// of sucesfull termination will be defined for each type of action
        /// </summary>
        public MucotaActionModel()
        {
            _state = ActionStates.Undefined;
            _result = ActionResults.None;
        }

        private void UpdateTexts()
        {
            Title = ActionUtils.ConvertMucotaActionToTitle(ActionType);
            Description = ActionUtils.ConvertMucotaActionToDescription(ActionType);
        }

        public void UpdateState()
        {
        }

        public void SetAction()
        {
            State = ActionStates.Ready;
        }
    }
}
