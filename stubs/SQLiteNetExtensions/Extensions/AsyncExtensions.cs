// Stand-in for SQLiteNetExtensions.Async: the relationship operations on an async connection, run on a
// worker thread under the connection's lock.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SQLite;
using SQLiteNetExtensions.Extensions;

namespace SQLiteNetExtensionsAsync.Extensions
{
    public static class AsyncExtensions
    {
        public static Task<T> GetWithChildrenAsync<T>(this SQLiteAsyncConnection conn, object pk, bool recursive = false) where T : new()
            => Run(conn, c => c.GetWithChildren<T>(pk, recursive));

        public static Task<List<T>> GetAllWithChildrenAsync<T>(this SQLiteAsyncConnection conn, Expression<Func<T, bool>> filter = null, bool recursive = false) where T : new()
            => Run(conn, c => c.GetAllWithChildren(filter, recursive));

        public static Task GetChildrenAsync<T>(this SQLiteAsyncConnection conn, T element, bool recursive = false)
            => Run(conn, c => { c.GetChildren(element, recursive); return true; });

        public static Task InsertWithChildrenAsync(this SQLiteAsyncConnection conn, object element, bool recursive = false)
            => Run(conn, c => { c.InsertWithChildren(element, recursive); return true; });

        public static Task InsertOrReplaceWithChildrenAsync(this SQLiteAsyncConnection conn, object element, bool recursive = false)
            => Run(conn, c => { c.InsertOrReplaceWithChildren(element, recursive); return true; });

        public static Task UpdateWithChildrenAsync(this SQLiteAsyncConnection conn, object element)
            => Run(conn, c => { c.UpdateWithChildren(element); return true; });

        public static Task DeleteAsync(this SQLiteAsyncConnection conn, object element, bool recursive)
            => Run(conn, c => { c.Delete(element, recursive); return true; });

        private static Task<TResult> Run<TResult>(SQLiteAsyncConnection conn, Func<SQLiteConnection, TResult> operation)
        {
            return Task.Run(() =>
            {
                var connection = conn.GetConnection();
                using (connection.Lock())
                {
                    return operation(connection);
                }
            });
        }
    }
}
