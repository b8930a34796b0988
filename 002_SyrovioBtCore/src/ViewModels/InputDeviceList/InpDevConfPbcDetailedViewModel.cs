/*
 * Backs a detail page for a multi-push-button device, using the configuration view model passed in
 * through navigation parameters. Start reads ClassParameter as
 * InpDevConfPbcDetailedViewParameters, and Init copies the parent view model and uses its name as
 * the page title. PbcFunctionSetString converts the parent's function set to text, choosing the
 * converter by the parent's runtime type.
 */
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.ViewModels.InputDeviceList.MultiPushButton;

namespace Syrovio.Bt.Core.ViewModels.InputDeviceList
{
    public class InpDevConfPbcDetailedViewModel : BaseViewModel
    {
        private InpDevConfPbcDetailedViewParameters _parameters;

        public InpDevConfPbcDetailedViewModel()
        {
        }

        public InpDevConfMultiPbViewModel ParentVm { get; private set; }

        public string PbcFunctionSetString
        {
            get
            {
                // The cast of FunctionSet matches the parent's concrete type. Any other parent
                // type, or a null parent, gives an empty string.
                if (ParentVm is InpDevConfPbcViewModel)
                    return Utils.Utils.ConvertPbcFunctionSetToString((PbcFunctionSets)ParentVm.FunctionSet);
                else if (ParentVm is InpDevConfIpbViewModel)
                    return Utils.Utils.ConvertIpbFunctionSetToString((IpbFunctionSets)ParentVm.FunctionSet);
                else
                    return "";
            }
        }

        public override void Start()
        {
            base.Start();
            try
            {
                // With a parameter of another type, "as" yields null, and Init then leaves
                // ParentVm and Title null instead of throwing.
                _parameters = ClassParameter as InpDevConfPbcDetailedViewParameters;
                Init();
            }
            catch (System.Exception exception)
            {
                Logger.Current.Exception($"{nameof(Start)}", exception);
                // The exception is logged and rethrown with its original stack trace.
                throw;
            }
        }

        private void Init()
        {
            this.ParentVm = _parameters?.InpDevConfMultiPbViewModel;
            this.Title = this.ParentVm?.Name;
        }
    }

    public class InpDevConfPbcDetailedViewParameters : BaseViewModelParameter
    {
        /// <summary>
        /// The parent view model whose channels and function set the detail page shows.
        /// </summary>
        public InpDevConfMultiPbViewModel InpDevConfMultiPbViewModel;

        public InpDevConfPbcDetailedViewParameters(bool isModal)
            : base(isModal)
        {
        }
    }
}
