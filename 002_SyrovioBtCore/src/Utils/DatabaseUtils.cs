/*
 * Helpers that fill the local data stores with random sample data or empty them. Each method
 * resolves its stores through ServiceUtils.GetService at call time. GenerateCommissionings picks
 * its controllers from the known-controllers store, so controllers must be generated before it
 * runs, or it returns false. Project generation inserts the project first and updates it once its
 * controllers exist.
 */
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Bt.Core.Models.App;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.Utils
{
    public static class DatabaseUtils
    {
        #region database
        /// <summary>
        /// Each store is cleared and awaited in turn. If one removal throws, the stores after it
        /// keep their data.
        /// </summary>
        public static async Task ClearDataBaseAsync()
        {
            await ServiceUtils.GetService<ICommissioningDataStore>().RemoveAllAsync();
            await ServiceUtils.GetService<ICurrentCommissioningDataStore>().RemoveAllAsync();
            await ServiceUtils.GetService<IKnownControllersDataStore>().RemoveAllAsync();
            await ServiceUtils.GetService<IProjectDataStore>().RemoveAllAsync();
            await ServiceUtils.GetService<IConfigurationDataStore>().RemoveAllAsync();
        }

        /// <summary>
        /// Creates n = 12 controllers and saves all 12 as known controllers, but links only the
        /// first 10 to the project. The other two remain in the store without a project.
        /// </summary>
        public static async Task Add10ControllersAsync()
        {
            var r = new Random();

            var project = new Project
            {
                Name = "Project " + Utils.GetHumanReadableRandomString(r.Next(10), false, 8),
                Description = "Description of project " + Utils.GetHumanReadableRandomString(r.Next(80), true, 8),
                CreationDate = DateTime.Now,
                Latitude = r.NextDouble(),
                Longitude = r.NextDouble()
            };

            var projectDataStore = ServiceUtils.GetService<IProjectDataStore>();

            await projectDataStore.InsertAsync(project);

            var controllers = new List<ControllerInfo>();
            // Changing n alters only how many controllers are saved. Take(10) still caps the
            // number linked to the project.
            const int n = 12;

            for (var i = 0; i < n; i++)
            {
                var controller = new ControllerInfo()
                {
                    Id = Guid.NewGuid(),
                    Name = "Controller " + Utils.GetHumanReadableRandomString(r.Next(10), false, 8),
                    Description = "Description of the controller " + Utils.GetHumanReadableRandomString(r.Next(80), true, 8),
                    AdminPassword = Utils.GetHumanReadableRandomPassword(),
                    Type = (ControllerTypes)(r.Next() % 4),
                    LastAccess = DateTime.Now.AddDays(r.Next(-7, 0))
                };
                controllers.Add(controller);

                await ServiceUtils.GetService<IKnownControllersDataStore>().SaveOrUpdateAsync(controller);
            }

            project.Controllers = controllers.Take(10).ToList();
            await projectDataStore.UpdateAsync(project);
        }

        /// <summary>
        /// The project is inserted before its controllers exist. Its Controllers list is then set
        /// and saved with UpdateAsync.
        /// </summary>
        public static async Task GenerateProjectWithControllers(int ControllersNumber)
        {
            var r = new Random();

            var project = new Project
            {
                Name = "Project " + Utils.GetHumanReadableRandomString(r.Next(10), false, 8),
                Description = "Description of project " + Utils.GetHumanReadableRandomString(r.Next(80), true, 8),
                CreationDate = DateTime.Now,
                Latitude = r.NextDouble(),
                Longitude = r.NextDouble()
            };

            var projectDataStore = ServiceUtils.GetService<IProjectDataStore>();

            await projectDataStore.InsertAsync(project);

            project.Controllers = await GenerateControllers(ControllersNumber);
            await projectDataStore.UpdateAsync(project);

        }

        /// <summary>
        /// Each controller is saved as soon as it is built. If a save throws, the controllers saved
        /// earlier stay in the store, and the list is not returned. A count of 0 or less returns an
        /// empty list.
        /// </summary>
        public static async Task<List<ControllerInfo>> GenerateControllers(int ControllersNumber)
        {
            var r = new Random();
            var controllers = new List<ControllerInfo>();

            for (var i = 0; i < ControllersNumber; i++)
            {
                var controller = new ControllerInfo()
                {
                    Id = Guid.NewGuid(),
                    Name = "Device " + Utils.GetHumanReadableRandomString(r.Next(10), false, 8),
                    Description = "Description of device " + Utils.GetHumanReadableRandomString(r.Next(80), true, 8),
                    AdminPassword = Utils.GetHumanReadableRandomPassword(),
                    Type = (ControllerTypes)(r.Next() % 4),
                    LastAccess = DateTime.Now.AddDays(r.Next(-7, 0))
                };
                controllers.Add(controller);

                await ServiceUtils.GetService<IKnownControllersDataStore>().SaveOrUpdateAsync(controller);
            }

            return controllers;
        }


        public static async Task<bool> GenerateCommissionings(int count)
        {
            var commissioningDataStore = ServiceUtils.GetService<ICommissioningDataStore>();
            var controllers = await ServiceUtils.GetService<IKnownControllersDataStore>().LoadAllAsync();
            // Returns false without inserting anything when no known controllers exist or count ≤
            // 0.
            if (controllers.Count == 0 || count <= 0)
            {
                return false;
            }

            try
            {
                var r = new Random();
                for (var i = 0; i < count; i++)
                {
                    // Next(Count) yields an index from 0 to Count - 1. The same controller can be
                    // picked more than once.
                    var controller = controllers[r.Next(controllers.Count)];

                    var configuration = new Configuration()
                    {
                        Name = "ConfigName_" + Utils.GetHumanReadableRandomString(r.Next(10), false, 8),
                        Description = "Config Description " + Utils.GetHumanReadableRandomString(r.Next(80), true, 8)
                    };

                    var commissioningInfo = new Commissioning(controller, configuration)
                    {
                        FwVersion = new Version(r.Next(0, 100), r.Next(0, 100), r.Next(0, 100)).ToString(3),
                        LastModified = DateTime.Now.AddDays(r.Next(-1000, 0))
                    };

                    await commissioningDataStore.InsertAsync(commissioningInfo);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public static async Task GenerateConfigurations(int configurations)
        {
            var configurationDataStore = ServiceUtils.GetService<IConfigurationDataStore>();
            var r = new Random();

            // r.Next() % profileCount gives 0..profileCount-1. These values map onto ProfileType
            // members only if the members are numbered from 0 upward without gaps.
            var profileCount = Enum.GetValues(typeof(ProfileType)).Length;

            for (var i = 0; i < configurations; i++)
            {
                var deviceType = (ControllerTypes)(r.Next() % 4);
                var profile = (ProfileType)(r.Next() % profileCount);
                // Every generated configuration gets firmware version 0.0.0.
                var fw = new Version(0, 0, 0);

                var configuration = new Configuration(profile, deviceType, fw)
                {
                    Name = "Configuration " + Utils.GetHumanReadableRandomString(r.Next(5), false, 8),
                    Description = "Description of Configuration " + Utils.GetHumanReadableRandomString(r.Next(80), true, 8)
                };

                await configurationDataStore.InsertAsync(configuration);
            }
        }
        #endregion database utils
    }
}
