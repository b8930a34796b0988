/*
 * Runs the persistence stores against one temporary SQLite file per test and checks that data
 * round-trips. The stores share a connection provider, so links written by one store are seen by
 * another. The tests cover project–controller links and their release when a project is removed,
 * and removal of a single controller. They also cover groupcast scenes filtered by controller with
 * their level arrays, and configurations looked up by name together with type, firmware version
 * and scenes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Bt.Core.Models;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Persistence;
using Xunit;

namespace Syrovio.Bt.Core.Tests.Persistence
{
    public class PersistenceStoresTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts on an empty file that
        /// Dispose deletes.
        /// </summary>
        private readonly TestConnectionProvider _connectionProvider = new TestConnectionProvider();

        public PersistenceStoresTests() => TestServices.Register();

        public void Dispose() => _connectionProvider.Dispose();

        [Fact]
        public async Task ProjectKeepsItsControllersAndReleasesThemWhenRemoved()
        {
            // Both stores use one provider, so project links and controllers live in the same
            // file.
            var controllers = new KnownControllersDataStore(_connectionProvider);
            var projects = new ProjectDataStore(_connectionProvider);
            var inProject = new ControllerInfo { Id = Guid.NewGuid(), Name = "Hall" };
            var loose = new ControllerInfo { Id = Guid.NewGuid(), Name = "Office" };
            // Both controllers are saved first; the project refers only to inProject.
            await controllers.SaveOrUpdateAsync(inProject);
            await controllers.SaveOrUpdateAsync(loose);

            var project = new Project { Name = "Site", Controllers = new List<ControllerInfo> { inProject } };
            await projects.InsertAsync(project);

            // LoadWithControllersAsync returns the linked controller, while
            // LoadControllersWithNoProjectAsync returns only the loose one.
            var loaded = await projects.LoadWithControllersAsync(project.Id);
            Assert.Equal(new[] { inProject.Id }, loaded.Controllers.Select(c => c.Id));
            Assert.Equal(new[] { loose.Id }, (await controllers.LoadControllersWithNoProjectAsync()).Select(c => c.Id));

            // Removing the project deletes it but keeps its controllers, so afterwards both
            // controllers, a count of 2, have no project.
            await projects.RemoveAsync(loaded);

            Assert.Null(await projects.LoadAsync(project.Id));
            Assert.Equal(2, (await controllers.LoadControllersWithNoProjectAsync()).Count);
        }

        [Fact]
        public async Task ControllerRemovalLeavesTheOthers()
        {
            var controllers = new KnownControllersDataStore(_connectionProvider);
            var kept = new ControllerInfo { Id = Guid.NewGuid(), Name = "Kept" };
            var removed = new ControllerInfo { Id = Guid.NewGuid(), Name = "Removed" };
            await controllers.SaveOrUpdateAsync(kept);
            await controllers.SaveOrUpdateAsync(removed);

            // Only the removed controller goes; LoadAllAsync still returns the kept one.
            await controllers.RemoveAsync(removed);

            Assert.Equal(new[] { kept.Id }, (await controllers.LoadAllAsync()).Select(c => c.Id));
        }

        [Fact]
        public async Task GroupcastSceneLevelsArePersistedPerController()
        {
            var scenes = new SceneGroupcastDataStore(_connectionProvider);
            var controllerId = Guid.NewGuid();
            var scene = new SceneGroupcast
            {
                ControllerId = controllerId,
                Name = "Evening",
                TwLevels = new ushort[] { 2700, 3000, 4000, 6500 },
                LightLevels = new byte[] { 10, 20, 30, 254 }
            };
            await scenes.InsertAsync(scene);
            // A second scene under another random controller id checks that LoadAllAsync filters
            // by controller: exactly one scene comes back.
            await scenes.InsertAsync(new SceneGroupcast { ControllerId = Guid.NewGuid(), Name = "Other" });

            var loaded = Assert.Single(await scenes.LoadAllAsync(controllerId));
            Assert.Equal("Evening", loaded.Name);
            // Equal on arrays compares element by element, so the ushort and byte levels must
            // survive storage in order.
            Assert.Equal(scene.TwLevels, loaded.TwLevels);
            Assert.Equal(scene.LightLevels, loaded.LightLevels);
        }

        [Fact]
        public async Task ConfigurationIsFoundByNameWithItsVersionAndScenes()
        {
            var configurations = new ConfigurationDataStore(_connectionProvider);
            var configuration = new Configuration(ProfileType.MeetingRoom, ControllerTypes.LuxEyeDali, new Version(2, 5, 1))
            {
                Name = "Meeting"
            };
            // One scene is set after construction; its Id, name and levels are read back below.
            configuration.Scenes = new Scenes { ControllerSceneList = { new SceneModel { Id = 3, Name = "Talk", LightLevels = new byte[] { 50, 60, 70, 80 } } } };
            await configurations.InsertAsync(configuration);
            // A second configuration, built with the other constructor, makes the name lookup
            // choose between two rows and gives LoadAllAsync a count of 2.
            await configurations.InsertAsync(new Configuration(ControllerTypes.LuxEyeSwitch, new Version(1, 0, 0)) { Name = "Corridor" });

            var loaded = await configurations.LoadAsync("Meeting");

            Assert.Equal(ControllerTypes.LuxEyeDali, loaded.Type);
            Assert.Equal(new Version(2, 5, 1, 0), loaded.FwVersion);
            var scene = Assert.Single(loaded.Scenes.ControllerSceneList);
            Assert.Equal("Talk", scene.Name);
            Assert.Equal(new byte[] { 50, 60, 70, 80 }, scene.LightLevels);
            // An unknown name gives null rather than an exception.
            Assert.Null(await configurations.LoadAsync("Unknown"));
            Assert.Equal(2, (await configurations.LoadAllAsync()).Count);
        }
    }
}
