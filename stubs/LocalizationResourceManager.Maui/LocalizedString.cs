// Stand-in for LocalizationResourceManager.Maui (LocalizedString): a text that is read again when the culture changes.
using System;
using System.ComponentModel;

namespace LocalizationResourceManager.Maui
{
    /// <summary>A text produced by a function, announced as changed whenever the current culture changes.</summary>
    public class LocalizedString : INotifyPropertyChanged
    {
        private readonly Func<string> generator;

        public LocalizedString(Func<string> generator)
        {
            this.generator = generator;
            LocalizationResourceManager.Current.PropertyChanged += (s, e) => this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.Localized)));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The text in the current culture.</summary>
        public string Localized => this.generator();

        public override string ToString() => this.Localized;
    }
}
