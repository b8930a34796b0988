/*
 * Shared persistence for controller records that carry related child data, handled through
 * SQLiteNetExtensions. Removal loads the children and then deletes recursively, and updates write
 * the children along with the row. The constructor is protected, so the store is used only through
 * subclasses.
 */
using System;
using System.Threading.Tasks;
using Syrovio.Xamarin.Core.Common.Services;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using SQLiteNetExtensionsAsync.Extensions;

namespace Syrovio.Xamarin.Core.Persistence
{
    public class ControllerDataStore : DataStoreBase<ControllerInfo>
    {
        protected ControllerDataStore(IConnectionProvider connectionProvider) : base(connectionProvider)
        { }

        public async override Task<bool> ExistsAsync(ControllerInfo entity)
        {
            var controllerInfo = await LoadAsync(entity.Id);
            return controllerInfo != null;
        }

        public async override Task RemoveAsync(ControllerInfo entity)
        {
            // The children must be loaded into the entity first, so that the recursive delete that
            // follows knows which related rows to remove.
            await Connection.GetChildrenAsync(entity);
            await Connection.DeleteAsync(entity, true);
        }

        public override Task UpdateAsync(ControllerInfo entity)
        {
            // Writes the controller together with its relations, bypassing the base adapter step.
            return Connection.UpdateWithChildrenAsync(entity);
        }

        protected override ControllerInfo CreatePersistableAdapter(ControllerInfo entity)
        {
            return new ControllerInfo(entity);
        }
    }
}
