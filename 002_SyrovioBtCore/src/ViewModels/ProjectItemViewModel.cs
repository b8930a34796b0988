/*
 * Wraps a Project as a list row. Name and Description read and write straight through to that
 * project, so editing the row changes the model object itself, and Date shows the creation date in
 * the current culture's short date pattern.
 */
using System;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.ViewModels.Common;

namespace Syrovio.Bt.Core.ViewModels
{
    public class ProjectItemViewModel : ListItemViewModel
    {
        public ProjectItemViewModel(Project project, Action<ListItemViewModel> selectItemAction, Action<ListItemViewModel> clickItemAction) : base(selectItemAction, clickItemAction)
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
        public Project Project { get; }
    }
}
