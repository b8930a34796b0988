/*
 * Shows one HCL point's time, light level and color temperature. The values come from a Parameter
 * passed in as ClassParameter when the view starts; if there is none, the view cancels itself. OK
 * and Cancel both just close the view.
 */
using Syrovio.Bt.Core.ViewModels.Common;
using System;
using System.Windows.Input;

namespace Syrovio.Bt.Core.ViewModels.Hcl
{
    public class HclPointEditorViewModel : ConnectionBaseViewModel
    {
        private Parameter _parameter;
        public HclPointEditorViewModel()
        {
            Title = Resources.AppResources.HCL_PointEditor;
        }

        /// <summary>
        /// These getters read _parameter, so they depend on Start having found a Parameter.
        /// </summary>
        public string Time => _parameter.TimeSet;
        public string LightLevelstring => $"{_parameter.LightLevel}%";
        public int LightLevel => _parameter.LightLevel;
        public string ColorTemperature => $"{_parameter.ColotTemperature}K";       

        public override void Start()
        {
            base.Start();

            _parameter = this.ClassParameter as HclPointEditorViewModel.Parameter;
            if (_parameter == null)
            {
                Cancel();
                return;
            }
        }

        public ICommand CmdOk => new Xamarin.Forms.Command(AddHclPoint);
        
        public ICommand CmdCancel => new Xamarin.Forms.Command(CancelAction);
        
        public async void AddHclPoint()
        {            
            await Close();
        }

        public async void CancelAction()
        {
            await Close();
        }

        /// <summary>
        /// The constructor creates an HclPoint, so HclPointParam starts out non-null.
        /// </summary>
        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
                HclPointParam = new Models.HCL.HclPoint();
            }
            
            public string TimeSet { get; set; }
            public byte LightLevel { get; set; }
            public ushort ColotTemperature { get; set; }
            public Action<bool> OnClose { get; set; }
            public Models.HCL.HclPoint HclPointParam;
        }
    }
}
