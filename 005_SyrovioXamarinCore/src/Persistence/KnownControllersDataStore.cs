/*
 * Queries over known controllers: by controller type and project ids through parameterized SQL,
 * controllers with no project, by serial number and by id. Loads, saves and recursive removal come
 * from ControllerDataStore.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Syrovio.Xamarin.Core.Common.Services;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.Models.App;

namespace Syrovio.Xamarin.Core.Persistence
{
    public class KnownControllersDataStore : ControllerDataStore, IKnownControllersDataStore
    {
        public KnownControllersDataStore(IConnectionProvider connectionProvider) : base(connectionProvider)
        { }

        /// <summary>
        /// Runs the SQL from BuildQuery, so an empty filter loads every controller.
        /// </summary>
        public Task<List<ControllerInfo>> LoadFilteredControllersAsync(Filter filter)
        {
            var query = BuildQuery(filter);
            return Connection.QueryAsync<ControllerInfo>(query.Item1, query.Item2);
        }

        public Task<List<ControllerInfo>> LoadControllersWithNoProjectAsync()
        {
            // Finds controllers whose ProjectId is null, that is, those not attached to any
            // project.
            return Connection.Table<ControllerInfo>().Where(controllerInfo => controllerInfo.ProjectId == null).ToListAsync();
        }


        /// <summary>
        /// Unlike the commissioning query, there is no join here. A null or empty project list adds
        /// no condition.
        /// </summary>
        private Tuple<string, object[]> BuildQuery(Filter filter)
        {
            var args = new List<object>();

            // The 1=1 lets each optional condition start with AND.
            var queryBuilder = new StringBuilder($"SELECT * FROM {nameof(ControllerInfo)} WHERE 1=1");

            if (filter.ControllerType != null)
            {
                queryBuilder.Append($" AND {nameof(ControllerInfo.Type)} = ?");
                args.Add(filter.ControllerType.Value);
            }

            if (filter.ProjectIds != null && filter.ProjectIds.Any())
            {
                // Each project id gets one placeholder and its argument in the same order; ids 2,
                // 5 and 9 give "IN (?, ?, ?)".
                queryBuilder.Append($" AND {nameof(ControllerInfo.ProjectId)} IN (?");
                args.Add(filter.ProjectIds.First());
                foreach (var projectId in filter.ProjectIds.Skip(1))
                {
                    queryBuilder.Append(", ?");
                    args.Add(projectId);
                }
                queryBuilder.Append(")");
            }

            return Tuple.Create(queryBuilder.ToString(), args.ToArray());
        }

        public Task<ControllerInfo> LoadControllerBySerialNumberAsync(string serialNumber)
        {
            // The finally block runs as soon as the task is returned, so the logged time covers
            // building and starting the query, not waiting for its result.
            var watch = Stopwatch.StartNew();
            try
            {
                return Connection.Table<ControllerInfo>()
                    .Where(controllerInfo => controllerInfo.SerialNumber == serialNumber)
                    .FirstOrDefaultAsync();
            }
            finally
            {
                watch.Stop();
                // The method is found by reflection using its name and a single string parameter.
                // Renaming it or changing its parameters must keep this lookup matching.
                MethodTimeLogger.Log(typeof(KnownControllersDataStore).GetMethod(nameof(LoadControllerBySerialNumberAsync), new[] { typeof(string) }), watch.ElapsedMilliseconds);
            }

        }

        /// <summary>
        /// Returns null when no controller has this id.
        /// </summary>
        public Task<ControllerInfo> LoadControllerByIdNumberAsync(Guid id)
        {
            return Connection.Table<ControllerInfo>()
                .Where(c => c.Id == id)
                .FirstOrDefaultAsync();
        }
    }
}
