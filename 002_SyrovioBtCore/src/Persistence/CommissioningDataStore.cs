/*
 * Stores commissioning records and answers filtered loads and counts with hand-built SQL. Both
 * filtered queries fall back to the plain table load or count when the filter is not set.
 * Otherwise they share one builder whose output differs only in the select list. The builder
 * returns SQL text plus an array of values, one per ? mark in the same order, and the connection
 * binds them by position.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Text;
using SQLiteNetExtensionsAsync.Extensions;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Helpers;
using System;

namespace Syrovio.Bt.Core.Persistence
{
    public class CommissioningDataStore : DataStoreBase<Commissioning>, ICommissioningDataStore
    {
        public CommissioningDataStore(IConnectionProvider connectionProvider) : base(connectionProvider) { }

        public override async Task<bool> ExistsAsync(Commissioning entity)
        {
            return null != await LoadAsync(entity.Id);
        }

        public Task<int> CountFilteredCommissioningsAsync(Filter filter)
        {
            if (!filter.IsSet)
            {
                return CountAllAsync();
            }
            var queryBuilded = BuildQuery(filter, QueryType.Count);
            Logger.Current.Debug(queryBuilded.Item1);
            return Connection.ExecuteScalarAsync<int>(queryBuilded.Item1, queryBuilded.Item2);
        }

        public Task<List<Commissioning>> LoadFilteredCommissioningsAsync(Filter filter)
        {
            if (!filter.IsSet)
            {
                return LoadAllAsync();
            }
            var queryBuilded = BuildQuery(filter, QueryType.Load);
            Logger.Current.Debug(queryBuilded.Item1);
            return Connection.QueryAsync<Commissioning>(queryBuilded.Item1, queryBuilded.Item2);
        }

        private enum QueryType
        {
            Load, Count, CountAndDate
        }

        /// <summary>
        /// Each value is added to the list at the moment its ? mark is appended, which keeps text
        /// and parameters aligned; reordering one without the other would bind values to the wrong
        /// conditions.
        /// </summary>
        private Tuple<string, object[]> BuildQuery(Filter filter, QueryType queryType)
        {
            List<object> parameters = new List<object>();

            Commissioning dummyCommissioning = new Commissioning();
            var dummyController = new ControllerInfo();
            var dummyFilterCountResult = new FilterCountResult();

            string selectAsterisk = "*";
            switch (queryType)
            {
                case QueryType.Count:
                    selectAsterisk = $"COUNT(*)";
                    break;

                case QueryType.CountAndDate:
                    selectAsterisk = $"MIN(LastModified) as MinDate, MAX(LastModified) as MaxDate, COUNT(*) as Count";
                    break;

                case QueryType.Load:
                default:
                    selectAsterisk = $"Commissioning.*";
                    break;

            }

            StringBuilder queryBuilder = new StringBuilder($"SELECT {selectAsterisk} FROM Commissioning");

            // The project join applies only when ControllerIds is null; given controller ids, rows
            // are limited by device id alone; empty ProjectIds give "IN ()", which matches no row.
            // Example: ProjectIds {3, 5} gives "WHERE ProjectId IN (?, ?)" with parameters [3, 5].
            if (filter.ProjectIds != null && filter.ControllerIds == null)
            {
                queryBuilder.Append($" INNER JOIN ControllerInfo ON Commissioning.DeviceId = ControllerInfo.Id WHERE ProjectId IN (");
                var separator = "";
                foreach (var projectId in filter.ProjectIds)
                {
                    queryBuilder.Append(separator + "?");
                    separator = ", ";
                    parameters.Add(projectId);
                }
                queryBuilder.Append(")");
            }
            else
            {
                // WHERE 1=1 lets every later condition begin with AND whether or not the join
                // clause was written.
                queryBuilder.Append($" WHERE 1=1");
            }

            if (filter.ControllerType != null)
            {
                queryBuilder.Append($" AND Commissioning.Type = ?");
                parameters.Add(filter.ControllerType.Value);
            }

            // A non-null but empty ControllerIds adds no condition here and has already turned off
            // the project join, so such a filter is limited by neither.
            if (filter.ControllerIds != null && filter.ControllerIds.Any())
            {
                queryBuilder.Append($" AND DeviceId IN (?");
                parameters.Add(filter.ControllerIds.First());
                foreach (var controllerId in filter.ControllerIds.Skip(1))
                {
                    queryBuilder.Append($", ?");
                    parameters.Add(controllerId);
                }
                queryBuilder.Append(")");
            }

            // Date bounds are left out for CountAndDate, which reports the earliest and latest
            // LastModified instead, and for the AllTime period. From is cut to midnight and a
            // missing To becomes DateTime.MaxValue, so a From at 14:30 alone keeps rows from 00:00
            // of that day onward.
            if (queryType != QueryType.CountAndDate && filter.PeriodType != PeriodType.All)
            {
                if (filter.From != null)
                {
                    queryBuilder.Append($" AND LastModified>=? AND LastModified<=?");
                    parameters.Add(filter.From.Value.Date);
                    var to = filter.To ?? DateTime.MaxValue;
                    parameters.Add(to);
                }
            }

            return Tuple.Create(queryBuilder.ToString(), parameters.ToArray());
        }

        /// <summary>
        /// Always builds the query, even for an unset filter; the aggregate select yields a single
        /// row, which FirstOrDefault returns.
        /// </summary>
        public async Task<FilterCountResult> CountFilteredCommissioningsWithoutDateAsync(Filter filter)
        {
            var queryBuilded = BuildQuery(filter, QueryType.CountAndDate);
            Logger.Current.Debug(queryBuilded.Item1);
            var result = await Connection.QueryAsync<FilterCountResult>(queryBuilded.Item1, queryBuilded.Item2);

            return result.FirstOrDefault();
        }
    }
}
