/*
 * Stores commissioning records and answers filtered loads and counts through parameterized SQL.
 * With an unset filter, the public methods use the base class's whole-table load or count.
 * Otherwise they call BuildQuery, which turns a Filter into SQL text plus positional arguments,
 * then log the SQL and run it on the shared connection. Projects are matched through a join to the
 * controller table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Syrovio.Xamarin.Core.Common.Services;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.Models.App;

namespace Syrovio.Xamarin.Core.Persistence
{
    public class CommissioningDataStore : DataStoreBase<Commissioning>, ICommissioningDataStore
    {
        /// <summary>
        /// Chooses the SELECT list: Load returns whole rows, Count returns a bare COUNT(*), and
        /// CountAndDate returns a count plus the earliest and latest LastModified.
        /// </summary>
        private enum QueryType { Load, Count, CountAndDate }

        public CommissioningDataStore(IConnectionProvider connectionProvider) : base(connectionProvider)
        { }

        public async override Task<bool> ExistsAsync(Commissioning entity)
        {
            var commissioning = await LoadAsync(entity.Id);
            return commissioning != null;
        }

        public Task<int> CountFilteredCommissioningsAsync(Filter filter)
        {
            // An unset filter skips query building and counts every row in the table.
            if (!filter.IsSet) return CountAllAsync();

            var query = BuildQuery(filter, QueryType.Count);
            // Only the SQL text is logged, not the argument values.
            Logger.Current.Debug(query.Item1);
            return Connection.ExecuteScalarAsync<int>(query.Item1, query.Item2);
        }

        public Task<List<Commissioning>> LoadFilteredCommissioningsAsync(Filter filter)
        {
            if (!filter.IsSet) return LoadAllAsync();

            var query = BuildQuery(filter, QueryType.Load);
            Logger.Current.Debug(query.Item1);
            return Connection.QueryAsync<Commissioning>(query.Item1, query.Item2);
        }

        private Tuple<string, object[]> BuildQuery(Filter filter, QueryType queryType)
        {
            var args = new List<object>();

            // These instances are used only by nameof, whose property names double as the column
            // names in the SQL.
            var com = new Commissioning();
            var con = new ControllerInfo();
            var countResult = new FilterCountResult();

            var selectionQuery = "*";
            
            switch (queryType)
            {
                case QueryType.Count:
                    selectionQuery = "COUNT(*)";
                    break;
                case QueryType.CountAndDate:
                    // The aliases equal FilterCountResult property names, so the single result row
                    // maps onto that type.
                    selectionQuery = $"MIN({nameof(com.LastModified)}) as {nameof(countResult.MinDate)}, MAX({nameof(com.LastModified)}) as {nameof(countResult.MaxDate)}, COUNT(*) as {nameof(countResult.Count)}";
                    break;
                case QueryType.Load:
                    selectionQuery = $"{nameof(Commissioning)}.*";
                    break;
            }

            var queryBuilder = new StringBuilder($"SELECT {selectionQuery} FROM {nameof(Commissioning)}");

            // The project filter joins each record to its controller on DeviceId. It is ignored
            // whenever ControllerIds is non-null.
            if (filter.ProjectIds != null && filter.ControllerIds == null)
            {
                queryBuilder.Append(
                    $" INNER JOIN {nameof(ControllerInfo)} ON {nameof(Commissioning)}.{nameof(com.DeviceId)} = {nameof(ControllerInfo)}.{nameof(con.Id)} " +
                    $"WHERE {nameof(con.ProjectId)} IN (");

                // Each id gets one placeholder and its argument in the same order. For example,
                // ids 3 and 7 give "IN (?, ?)" with args 3, 7.
                var separator = "";
                foreach (var projectId in filter.ProjectIds)
                {
                    queryBuilder.Append(separator + "?");
                    separator = ", ";
                    args.Add(projectId);
                }
                queryBuilder.Append(")");
            }
            else
            {
                // The 1=1 lets every later condition begin with AND, whether or not the join
                // branch ran.
                queryBuilder.Append(" WHERE 1=1");
            }

            if (filter.ControllerType != null)
            {
                // This is qualified with the table name because the joined ControllerInfo table
                // also has a Type column.
                queryBuilder.Append($" AND {nameof(Commissioning)}.{nameof(com.Type)} = ?");
                args.Add(filter.ControllerType.Value);
            }

            if (filter.ControllerIds != null && filter.ControllerIds.Any())
            {
                queryBuilder.Append($" AND {nameof(com.DeviceId)} IN (?");
                args.Add(filter.ControllerIds.First());
                foreach (var deviceId in filter.ControllerIds.Skip(1))
                {
                    queryBuilder.Append(", ?");
                    args.Add(deviceId);
                }
                queryBuilder.Append(")");
            }

            // CountAndDate never applies the date range. From is cut to midnight, so a From of
            // 14:30 still matches that whole day, and a missing To leaves no upper bound.
            if (queryType != QueryType.CountAndDate && filter.PeriodType != Filter.Period.All && filter.From != null)
            {
                queryBuilder.Append($" AND {nameof(com.LastModified)}>=? AND {nameof(com.LastModified)}<=?");
                args.Add(filter.From.Value.Date);
                args.Add(filter.To ?? System.DateTime.MaxValue);
            }

            return Tuple.Create(queryBuilder.ToString(), args.ToArray());
        }

        public async Task<FilterCountResult> CountFilteredCommissioningsWithoutDateAsync(Filter filter)
        {
            var query = BuildQuery(filter, QueryType.CountAndDate);
            Logger.Current.Debug(query.Item1);
            // The aggregate yields one row, so FirstOrDefault returns null only if no row comes
            // back.
            return (await Connection.QueryAsync<FilterCountResult>(query.Item1, query.Item2)).FirstOrDefault();
        }
    }
}
