/*
 * Wraps one Scene model as a list row, passing the select and click callbacks on to
 * ListItemViewModel and exposing the scene's fields for binding. Name, LightLevel and TwLevel read
 * and write straight through to the wrapped Scene. Each of their setters raises a change
 * notification only when the value differs, so assigning the same value is silent.
 */
using Syrovio.Xamarin.Core.Models.App;
using Syrovio.Xamarin.Core.ViewModels.Common;
using System;

namespace Syrovio.Xamarin.Core.ViewModels.HomeTabViewModels
{
    /// <summary>
    /// Describes a scene item content
    /// </summary>
    /// <seealso cref="ListItemViewModel" />
    public class SceneViewModel : ListItemViewModel
    {
        public SceneViewModel(Scene scene, Action<ListItemViewModel> selectItemAction,
            Action<ListItemViewModel> clickItemAction)
            : base(selectItemAction, clickItemAction)
        {
            Scene = scene;
        }

        public Scene Scene { get; }

        public override string Name
        {
            get => Scene.Name;
            set
            {
                if (Scene.Name == value)
                {
                    return;
                }

                Scene.Name = value;
                RaisePropertyChanged();
            }
        }

        public byte LightLevel
        {
            get => Scene.LightLevel;
            set
            {
                if (Scene.LightLevel == value)
                {
                    return;
                }

                Scene.LightLevel = value;
                RaisePropertyChanged();
            }
        }

        public ushort TwLevel
        {
            get => Scene.TwLevel;
            set
            {
                if (Scene.TwLevel == value)
                {
                    return;
                }

                Scene.TwLevel = value;
                RaisePropertyChanged();
            }
        }

        public bool IsControllerScene => Scene.IsControllerScene;

        public bool ShowMoreButton
        {
            get
            {
                // User scenes always show the button, and controller scenes show it only in the
                // admin app; for example, IsControllerScene true with IsAdminApp false gives
                // false.
                return !IsControllerScene || Config.IsAdminApp && IsControllerScene;
            }
        }
    }
}
