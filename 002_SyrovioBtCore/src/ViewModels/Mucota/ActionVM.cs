using Acr.UserDialogs;
using Syrovio.Bt.Core.Resources;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.Mucota
{
    public class ActionVM : MucotaActionModel
    {

        #region Specific UI properties
        /// <summary>
        /// Bindable property for the action checkbox
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// Bindable text to be displayed for the read action
        /// </summary>
        public string StateText { get; set; }
        #endregion
        /// <summary>
        /// Task storing the action in execution for checking state 
        /// and execution termination
        /// </summary>
        Task _actionTask;
 

        /// <summary>
        /// Generic constructor for an action, the control 
        /// of sucesfull termination will be defined for each type of action
        /// </summary>
        public ActionVM(Task actionAsync)
        {
            State = ActionStates.Undefined;
            Result = ActionResults.None;
            StateText = "";
            _actionTask = actionAsync;
        }

        public void UpdateUiState()
        {

        }

        public void SetAction(Task<bool> actionTask)
        {
            _actionTask = actionTask;
            State = ActionStates.Ready;
        }


        public async Task ExecuteActionAsync()
        {
            if (_actionTask != null)
            {
                await _actionTask;
            }
        }

    }
}
