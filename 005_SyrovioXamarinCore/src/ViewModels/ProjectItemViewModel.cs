/*
 * Wraps a project as a list row with a fixed group icon. Name and Description read and write
 * through to the Project itself, and Date shows CreationDate in the current culture's short date
 * pattern.
 */
using Syrovio.Xamarin.Core.Models.App;
using Syrovio.Xamarin.Core.ViewModels.Common;
using System;

namespace Syrovio.Xamarin.Core.ViewModels
{
    public class ProjectItemViewModel:ListItemViewModel
    {
        public Project Project { get; }

        public ProjectItemViewModel(Project project, Action<ListItemViewModel> selectItemAction, Action<ListItemViewModel> clickItemAction):base(selectItemAction, clickItemAction)
        {
            Project = project;
            ItemIconSource = "group.png";
        }

        public override string Name
        {
            get => Project.Name;
            set => Project.Name = value;
        }

        public override string Description
        {
            get => Project.Description;
            set => Project.Description = value;
        }

        public string Date => Project.CreationDate.ToString("d");
    }
}
