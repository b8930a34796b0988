/*
 * Async insert, update, delete and query of PasswordEntry records; QueryById fetches one entry by
 * its int id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrovio.TFTBackend.PasswordService.Contracts
{
    public interface IPasswordService
    {
        Task Insert(PasswordEntry passwordEntry);

        Task Delete(PasswordEntry passwordEntry);

        Task Update(PasswordEntry passwordEntry);

        Task<List<PasswordEntry>> Query();
        Task<PasswordEntry> QueryById(int id);
    }
}
