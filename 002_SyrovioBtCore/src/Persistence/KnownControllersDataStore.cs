/*
 * Queries stored controllers by type and project, by serial number, by Id, and for those without a
 * project. The filtered query is raw SQL built with ? marks and a matching ordered value list,
 * while the other lookups use SQLite-net table queries. Only controller type and project ids from
 * the filter apply here.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Models.App;
using ControllerTypes = Syrovio.Bt.Core.ControllerCommunication.ControllerTypes;

namespace Syrovio.Bt.Core.Persistence
{
    public class KnownControllersDataStore : ControllerDataStore, IKnownControllersDataStore
    {
        public KnownControllersDataStore(IConnectionProvider connectionProvider) : base(connectionProvider)
        {
        }

        public Task<List<ControllerInfo>> LoadFilteredControllersAsync(Filter filter)
        {
            var queryBuilded = this.BuildQuery(filter);
            return Connection.QueryAsync<ControllerInfo>(queryBuilded.Item1, queryBuilded.Item2);
        }

        public Task<List<ControllerInfo>> LoadControllersWithNoProjectAsync()
        {
            // The == null comparison becomes IS NULL in SQL, so only controllers with no project
            // come back.
            return Connection.Table<ControllerInfo>().Where(controllerInfo => controllerInfo.ProjectId == null).ToListAsync();
        }

        private Tuple<string, object[]> BuildQuery(Filter filter)
        {
            List<object> parameters = new List<object>();

            // WHERE 1=1 lets each optional condition append with AND. Example: a type and
            // ProjectIds {2, 7} give "WHERE 1=1 AND Type = ? AND ProjectId IN (?, ?)" with
            // parameters [type, 2, 7].
            StringBuilder queryBuilder = new StringBuilder($"SELECT * FROM ControllerInfo WHERE 1=1");
            if (filter.ControllerType != null)
            {
                queryBuilder.Append($" AND Type = ?");
                parameters.Add(filter.ControllerType.Value);
            }

            // An empty project list adds no condition, so it matches every project rather than
            // none.
            if (filter.ProjectIds != null && filter.ProjectIds.Any())
            {
                queryBuilder.Append($" AND ProjectId IN (?");
                parameters.Add(filter.ProjectIds.First());
                foreach (var projectId in filter.ProjectIds.Skip(1))
                {
                    queryBuilder.Append($", ?");
                    parameters.Add(projectId);
                }
                queryBuilder.Append(")");
            }

            return Tuple.Create(queryBuilder.ToString(), parameters.ToArray());
        }

        public Task<ControllerInfo> LoadControllerBySerialNumberAsync(string serialNumber)
        {
            // The method is not async, so the finally block runs once the query task has been
            // created and returned; the logged time is measured up to that point.
            var watch = Stopwatch.StartNew();
            string methodName = nameof(LoadControllerBySerialNumberAsync);
            var methodInfo = typeof(KnownControllersDataStore).GetMethod(methodName, new Type[] { typeof(string) });

            try
            {
                return Connection.Table<ControllerInfo>().Where(controllerInfo => controllerInfo.SerialNumber == serialNumber).FirstOrDefaultAsync();
            }
            finally
            {
                watch.Stop();
                MethodTimeLogger.Log(methodInfo, watch.ElapsedMilliseconds);
            }
        }

        public Task<ControllerInfo> LoadControllerByIdNumberAsync(Guid id)
        {
            return Connection.Table<ControllerInfo>().Where(controllerInfo => controllerInfo.Id == id).FirstOrDefaultAsync();
        }
    }
}
