/*
 * Wraps a SceneGroupcast for a list row, forwarding the name, index and per-channel level arrays
 * to the model. It listens for scene-ID change events. When another scene's ID change starts, this
 * row's ID button is disabled, and any end event enables it again. The light ball is never visible
 * here, so the ID button is shown exactly when running as the admin app.
 */
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.ViewModels.Common;
using System;
using System.Collections.Generic;

namespace Syrovio.Bt.Core.ViewModels.HomeTabs
{
    public class SceneGroupcastViewModel : ListItemViewModel
    {
        private bool _isSceneIdButtonEnabled;

        public SceneGroupcastViewModel(SceneGroupcast scene, Action<ListItemViewModel> selectItemAction, Action<ListItemViewModel> clickItemAction, IEventAggregatorComponent eventAggregator)
            : base(selectItemAction, clickItemAction)
        {
            Scene = scene;

            _isSceneIdButtonEnabled = true;

            // The calls are null-conditional, so a row built without an aggregator never reacts to
            // ID change events.
            eventAggregator?.Subscribe<SceneChangeIdStartEvent, byte>(OnSceneIdChangeStartEvent);
            eventAggregator?.Subscribe<SceneChangeIdEndEvent, byte>(OnSceneIdChangeEndEvent);
        }

        private void OnSceneIdChangeStartEvent(byte sceneIndex)
        {
            // The scene whose ID is being changed keeps its button enabled; every other row is
            // disabled.
            if (sceneIndex != SceneIndex)
            {
                IsSceneIdButtonEnabled = false;
            }
        }

        private void OnSceneIdChangeEndEvent(byte sceneIndex)
        {
            // Re-enables the button whichever scene's change ended.
            IsSceneIdButtonEnabled = true;
        }

        public SceneGroupcast Scene { get; }

        public byte SceneIndex
        {
            get
            {
                return Scene.Index;
            }
            set
            {
                if (Scene.Index != value)
                {
                    Scene.Index = value;
                    RaisePropertyChanged();
                }
            }
        }

        public override string Name
        {
            get
            {
                return Scene.Name;
            }
            set
            {
                if (Scene.Name != value)
                {
                    Scene.Name = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// The setter copies into the model's existing array instead of replacing it, so the array
        /// instance is kept, and no change notification is raised. CopyTo throws when the value is
        /// longer than the target array.
        /// </summary>
        public byte[] LightLevels
        {
            get
            {
                return Scene.LightLevels;
            }
            set
            {
                value.CopyTo(Scene.LightLevels, 0);
            }
        }

        public ushort[] TwLevels
        {
            get
            {
                return Scene.TwLevels;
            }
            set
            {
                value.CopyTo(Scene.TwLevels, 0);
            }
        }

        public bool IsControllerScene
        {
            get
            {
                return Scene.IsControllerScene;
            }
        }

        /// <summary>
        /// True for non-controller scenes; controller scenes show the button only in the admin app.
        /// </summary>
        public bool ShowMoreButton
        {
            get
            {
                return !IsControllerScene || (Syrovio.IsAdminApp && IsControllerScene);
            }
        }

        public bool IsLightBallVisible
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// IsLightBallVisible is always false here, so this equals Syrovio.IsAdminApp.
        /// </summary>
        public bool IsSceneIdButtonVisible
        {
            get
            {
                return (Syrovio.IsAdminApp && !IsLightBallVisible);
            }
        }

        public bool IsSceneIdButtonEnabled
        {
            get
            {
                return _isSceneIdButtonEnabled;
            }
            set
            {
                if (value != _isSceneIdButtonEnabled)
                {
                    _isSceneIdButtonEnabled = value;
                    RaisePropertyChanged();
                }
            }
        }
    }
}
