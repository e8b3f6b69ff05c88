/*
 * Adds, queries and removes reference-person records tied to an entity id; each call works through
 * a unit of work that the caller passes in and owns.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixletor.Db.Models;
using Ixletor.Db.Services;

namespace Ixletor.App.Components;

public interface IVerwaltungAdresseDbStrategy
{ 
    public Task<ITblXXXBezugspersonen> Add(UnitOfWork uow, int personId, int entityId);  
    public Task<List<ITblXXXBezugspersonen>> Query(UnitOfWork uow, int entityId);  
    public Task Remove(UnitOfWork uow, ITblXXXBezugspersonen entity);  
}
