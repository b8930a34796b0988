/*
 * Base for stores of controller records. Existence is checked by Id, and updates save the
 * controller with its related rows. Removal loads the related rows before a cascading delete. The
 * constructor is protected, so only derived stores create instances.
 */
using System;
using System.Threading.Tasks;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration;
using SQLiteNetExtensionsAsync.Extensions;
using ControllerTypes = Syrovio.Bt.Core.ControllerCommunication.ControllerTypes;

namespace Syrovio.Bt.Core.Persistence
{
    public class ControllerDataStore : DataStoreBase<ControllerCommunication.Controller.ControllerInfo>
    {
        protected ControllerDataStore(IConnectionProvider connectionProvider) : base(connectionProvider)
        {
        }

        public override async Task<bool> ExistsAsync(ControllerInfo entity)
        {
            var found = await LoadAsync(entity.Id);
            return null != found;
        }

        /// <summary>
        /// GetChildrenAsync fills the entity's relationship properties first so that DeleteAsync
        /// with recursion set to true can reach and delete those related rows too; without it the
        /// delete would see no children.
        /// </summary>
        public override async Task RemoveAsync(ControllerInfo entity)
        {
            await Connection.GetChildrenAsync(entity);
            await Connection.DeleteAsync(entity, true);
        }

        public override Task UpdateAsync(ControllerCommunication.Controller.ControllerInfo entity)
        {
            return Connection.UpdateWithChildrenAsync(entity);
        }

        protected override ControllerCommunication.Controller.ControllerInfo CreatePersistableAdapter(ControllerCommunication.Controller.ControllerInfo entity)
        {
            return new ControllerCommunication.Controller.ControllerInfo(entity);
        }
    }

    
}
