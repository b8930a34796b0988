/*
 * Stores password entries through DataStoreBase's generic load, insert, update and remove calls.
 * The public methods are thin wrappers that pass the entry on and return the pending task without
 * awaiting it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrovio.TFTBackend.DatabaseService;
using Syrovio.TFTBackend.DatabaseService.Contracts;
using Syrovio.TFTBackend.PasswordService.Contracts;

namespace Syrovio.TFTBackend.PasswordService
{
    /// <summary>
    /// The user's list of service passwords, kept in the database (table PasswordEntry).
    /// </summary>
    public class PasswordService : DataStoreBase<PasswordEntry>, IPasswordService
    {
        public PasswordService(IConnectionProvider connectionProvider) : base(connectionProvider)
        {
        }

        public override async Task<bool> ExistsAsync(PasswordEntry entity)
        {
            // Existence is decided by Id alone; no other field of the entry is compared.
            return await LoadAsync(entity.Id) != null;
        }

        public Task Insert(PasswordEntry passwordEntry) => InsertAsync(passwordEntry);

        public Task Delete(PasswordEntry passwordEntry) => RemoveAsync(passwordEntry);

        public Task Update(PasswordEntry passwordEntry) => UpdateAsync(passwordEntry);

        public Task<List<PasswordEntry>> Query() => LoadAllAsync();

        public Task<PasswordEntry> QueryById(int id) => LoadAsync(id);
    }
}
