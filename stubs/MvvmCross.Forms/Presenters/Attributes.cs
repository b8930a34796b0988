// Stand-in for MvvmCross.Forms (Presenters/Attributes): where a view is shown.
using System;

namespace MvvmCross.Forms.Presenters.Attributes
{
    public enum MasterDetailPosition
    {
        Root,
        Master,
        Detail
    }

    /// <summary>
    /// Empty here; MvvmCross' base presentation attribute carries ViewType and ViewModelType.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public abstract class MvxBasePresentationAttribute : Attribute
    {
    }

    public class MvxMasterDetailPagePresentationAttribute : MvxBasePresentationAttribute
    {
        public MvxMasterDetailPagePresentationAttribute(MasterDetailPosition masterDetailPosition = MasterDetailPosition.Detail)
        {
            Position = masterDetailPosition;
        }

        public MasterDetailPosition Position { get; set; }

        public bool WrapInNavigationPage { get; set; } = true;

        public bool NoHistory { get; set; }
    }
}
