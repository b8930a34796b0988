// Stand-in for LocalizationResourceManager.Maui: lookups through the added ResourceManagers, culture change.
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace LocalizationResourceManager.Maui
{
    /// <summary>Looks texts up in the resource managers added through <see cref="ILocalizationSettings.AddResource"/>, in the current culture.</summary>
    public class LocalizationResourceManager : ILocalizationResourceManager, ILocalizationSettings, INotifyPropertyChanged
    {
        private readonly List<ResourceManager> resources = new List<ResourceManager>();

        /// <summary>The manager the app uses; <see cref="LocalizedString"/> follows its culture.</summary>
        public static LocalizationResourceManager Current { get; } = new LocalizationResourceManager();

        public event PropertyChangedEventHandler PropertyChanged;

        public CultureInfo CurrentCulture
        {
            get => CultureInfo.CurrentUICulture;
            set
            {
                CultureInfo.CurrentCulture = value;
                CultureInfo.CurrentUICulture = value;
                CultureInfo.DefaultThreadCurrentCulture = value;
                CultureInfo.DefaultThreadCurrentUICulture = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
            }
        }

        /// <summary>The text of <paramref name="text"/> from the first resource that has it; the key itself when none has.</summary>
        public string this[string text]
        {
            get
            {
                foreach (var resource in this.resources)
                {
                    var value = resource.GetString(text, this.CurrentCulture);
                    if (value != null)
                    {
                        return value;
                    }
                }

                return text;
            }
        }

        public ILocalizationSettings AddResource(ResourceManager resource)
        {
            if (!this.resources.Contains(resource))
            {
                this.resources.Add(resource);
            }

            return this;
        }
    }
}
