/*
 * Fills the app's persistent stores with random test data and clears them again. Each data store
 * is resolved through the MvvmCross container. Projects are inserted first and updated once their
 * controller list is set. Commissioning generation draws from the stored known controllers, so
 * controllers must be generated before it.
 */
using MvvmCross.Platform;
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using Syrovio.Xamarin.Core.ControllerCommunication;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Xamarin.Core.Models.App;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Syrovio.Xamarin.Core.Utils
{
    public static class DatabaseUtils
    {
        /// <summary>
        /// Empties five stores one after another. An exception in one store leaves the later stores
        /// untouched.
        /// </summary>
        public static async Task ClearDataBaseAsync()
        {
            await GetService<ICommissioningDataStore>().RemoveAllAsync();
            await GetService<ICurrentCommissioningDataStore>().RemoveAllAsync();
            await GetService<IKnownControllersDataStore>().RemoveAllAsync();
            await GetService<IProjectDataStore>().RemoveAllAsync();
            await GetService<IConfigurationDataStore>().RemoveAllAsync();
        }

        /// <summary>
        /// Generate a Project with Controllers
        /// </summary>
        public static async Task Add10ControllersAsync()
        {
            var rand = new Random();

            var project = new Project
            {
                Name = "Project " + Utils.GetHumanReadableRandomString(rand.Next(10), false, 8),
                Description = "Description of project " + Utils.GetHumanReadableRandomString(rand.Next(80), true, 8),
                CreationDate = DateTime.Now,
                Latitude = rand.NextDouble(),
                Longitude = rand.NextDouble()
            };

            var projectDataStore = GetService<IProjectDataStore>();
            // The project is stored before any controller exists. If a later save fails, it stays
            // in the store with no controllers.
            await projectDataStore.InsertAsync(project);

            var controllers = new List<ControllerInfo>();
            // Twelve controllers are created and all twelve are saved as known controllers. The
            // type comes from rand.Next() % 4, giving underlying values 0–3. LastAccess uses
            // rand.Next(-7, 0), whose upper bound is exclusive, so it falls 1 to 7 days ago.
            for (var index = 0; index < 12; index++)
            {
                var controller = new ControllerInfo
                {
                    Id = Guid.NewGuid(),
                    Name = "Controller " + Utils.GetHumanReadableRandomString(rand.Next(10), false, 8),
                    Description = "Description of the controller " + Utils.GetHumanReadableRandomString(rand.Next(80), true, 8),
                    AdminPassword = Utils.GetHumanReadableRandomPassword(),
                    Type = (ControllerType)(rand.Next() % 4),
                    LastAccess = DateTime.Now.AddDays(rand.Next(-7, 0))
                };

                controllers.Add(controller);

                await GetService<IKnownControllersDataStore>().SaveOrUpdateAsync(controller);
            }

            // Only the first ten of the twelve saved controllers are attached to the project.
            project.Controllers = controllers.Take(10).ToList();
            await projectDataStore.UpdateAsync(project);
        }


        /// <summary>
        /// Works like the method above, but with a caller-given controller count and controllers
        /// named "Device". A count of zero or less attaches an empty list.
        /// </summary>
        public static async Task GenerateProjectWithControllers(int ControllersNumber)
        {
            var rand = new Random();

            var project = new Project()
            {
                Name = "Project " + Utils.GetHumanReadableRandomString(rand.Next(10), false, 8),
                Description = "Description of project " + Utils.GetHumanReadableRandomString(rand.Next(80), true, 8),
                CreationDate = DateTime.Now,
                Latitude = rand.NextDouble(),
                Longitude = rand.NextDouble()
            };

            var projectDataStore = GetService<IProjectDataStore>();
            await projectDataStore.InsertAsync(project);

            // The project is already inserted at this point. The controllers are saved as known
            // controllers while they are generated, then attached by the update.
            project.Controllers = await GenerateControllers(ControllersNumber);

            await projectDataStore.UpdateAsync(project);
        }

        /// <summary>
        /// Generate Controllers
        /// </summary>
        /// <param name="ControllersNumber"></param>
        public static async Task<List<ControllerInfo>> GenerateControllers(int ControllersNumber)
        {
            var rand = new Random();

            var controllers = new List<ControllerInfo>();
            // Each controller is saved as soon as it is built, so an exception midway keeps the
            // earlier ones.
            for (var index = 0; index < ControllersNumber; index++)
            {
                var controller = new ControllerInfo
                {
                    Id = Guid.NewGuid(),
                    Name = "Device " + Utils.GetHumanReadableRandomString(rand.Next(10), false, 8),
                    Description = "Description of device " + Utils.GetHumanReadableRandomString(rand.Next(80), true, 8),
                    AdminPassword = Utils.GetHumanReadableRandomPassword(),
                    Type = (ControllerType)(rand.Next() % 4),
                    LastAccess = DateTime.Now.AddDays(rand.Next(-7, 0))
                };

                controllers.Add(controller);
                await GetService<IKnownControllersDataStore>().SaveOrUpdateAsync(controller);
            }
            return controllers;
        }

        public static async Task<bool> GenerateCommissionings(int count)
        {
            var commissioningDataStore = GetService<ICommissioningDataStore>();
            // The load happens outside the try block, so a failure here propagates instead of
            // returning false.
            var knownControllers = await GetService<IKnownControllersDataStore>().LoadAllAsync();

            // Returns false without inserting anything when no controllers are known or count is
            // zero or negative.
            if (knownControllers.Count == 0 || count <= 0)
            {
                return false;
            }

            try
            {
                var rand = new Random();

                // Any exception inside this loop returns false. Commissionings inserted before the
                // failure stay stored.
                for (var index = 0; index < count; index++)
                {
                    // Picks a controller uniformly at random. The same controller may be picked
                    // many times.
                    var controller = knownControllers[rand.Next(knownControllers.Count)];

                    var connectionConfiguration = new Configuration
                    {
                        Name = "ConfigName_" + Utils.GetHumanReadableRandomString(rand.Next(10), false, 8),
                        Description = "Config Description " + Utils.GetHumanReadableRandomString(rand.Next(80), true, 8)
                    };

                    // FwVersion has three parts of 0–99 each, for example new Version(12, 0,
                    // 57).ToString(3) gives "12.0.57". LastModified uses rand.Next(-1000, 0), so
                    // it falls 1 to 1000 days ago.
                    var commissioning = new Commissioning(controller, connectionConfiguration)
                    {
                        FwVersion = new Version(rand.Next(0, 100), rand.Next(0, 100), rand.Next(0, 100)).ToString(3),
                        LastModified = DateTime.Now.AddDays(rand.Next(-1000, 0)),
                    };

                    await commissioningDataStore.InsertAsync(commissioning);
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
            var configurationDataStore = GetService<IConfigurationDataStore>();

            var rand = new Random();

            // The profile type is picked as an underlying value from 0 to profileCount - 1.
            var profileCount = Enum.GetValues(typeof(ProfileType)).Length;
            for (var index = 0; index < configurations; index++)
            {
                var controllerType = (ControllerType)(rand.Next() % 4);
                var configuration = new Core.ControllerCommunication.Controller.Configuration.Configuration((ProfileType)(rand.Next() % profileCount), controllerType)
                {
                    Name = "Configuration " + Utils.GetHumanReadableRandomString(rand.Next(5), false, 8),
                    Description = "Description of Configuration " + Utils.GetHumanReadableRandomString(rand.Next(80), true, 8)
                };

                await configurationDataStore.InsertAsync(configuration);
            }
        }

        /// <summary>
        /// Resolves a fresh reference from the MvvmCross container on every call.
        /// </summary>
        static TService GetService<TService>() where TService : class => Mvx.Resolve<TService>();
    }
}
