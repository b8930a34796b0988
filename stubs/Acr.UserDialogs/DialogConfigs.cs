// Stand-in for Acr.UserDialogs (configs, results and enums of the dialogs).
using System;
using System.Collections.Generic;

namespace Acr.UserDialogs
{
    /// <summary>
    /// This stub has three of the library's InputType values; Acr.UserDialogs also has Email,
    /// Number, DecimalNumber, Phone, Url and others.
    /// </summary>
    public enum InputType
    {
        Default,
        Name,
        Password
    }

    public enum MaskType
    {
        Clear,
        Gradient
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";

        public ConfirmConfig SetCancelText(string text)
        {
            this.CancelText = text;
            return this;
        }
    }

    public class PromptConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string Text { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";
        public string Placeholder { get; set; }
        public InputType InputType { get; set; }
        public int? MaxLength { get; set; }
        public Action<PromptResult> OnAction { get; set; }
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        public bool Ok { get; }
        public string Text { get; }
    }

    public class ActionSheetOption
    {
        public ActionSheetOption(string text, Action action = null)
        {
            Text = text;
            Action = action;
        }

        public string Text { get; set; }
        public Action Action { get; set; }
    }

    public class ActionSheetConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public ActionSheetOption Cancel { get; set; }
        public ActionSheetOption Destructive { get; set; }
        public IList<ActionSheetOption> Options { get; set; } = new List<ActionSheetOption>();
    }

    public class DatePromptConfig
    {
        public string Title { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";
        public DateTime? SelectedDate { get; set; }
        public DateTime? MinimumDate { get; set; }
        public DateTime? MaximumDate { get; set; }
        public Action<DatePromptResult> OnAction { get; set; }
    }

    public class DatePromptResult
    {
        public DatePromptResult(bool ok, DateTime selectedDate)
        {
            Ok = ok;
            SelectedDate = selectedDate;
        }

        public bool Ok { get; }
        public DateTime SelectedDate { get; }
    }

    public class ProgressDialogConfig
    {
        public string Title { get; set; }
        public string CancelText { get; set; } = "Cancel";
        public bool IsDeterministic { get; set; }
        public MaskType? MaskType { get; set; }
        public bool AutoShow { get; set; } = true;
        public Action OnCancel { get; set; }
    }

    /// <summary>
    /// Empty in this stub; the Acr.UserDialogs interface also carries Title, PercentComplete,
    /// IsShowing, Show and Hide.
    /// </summary>
    public interface IProgressDialog : IDisposable
    {
    }
}
