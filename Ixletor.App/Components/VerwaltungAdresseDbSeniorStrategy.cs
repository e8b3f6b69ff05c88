/*
 * Does for Senior records what the Pfleger strategy does: it adds, lists and removes
 * TblSeniorBezugspersonen links keyed by SeniorId. Each change commits the UnitOfWork right away,
 * and Query returns "Adresse" links before the rest.
 */
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixletor.Db.Helpers;
using Ixletor.Db.Models;
using Ixletor.Db.Services;

namespace Ixletor.App.Components;

public class VerwaltungAdresseDbSeniorStrategy : IVerwaltungAdresseDbStrategy
{
    #region Instance methods
    public async Task<ITblXXXBezugspersonen> Add(UnitOfWork uow, int personId, int entityId)
    {
        TblBezugspersonen b = await uow.Context.FindAsync<TblBezugspersonen>(personId);

        // SeniorId takes entityId, and Beziehung starts as Vars.NoBezug, so the link's place in
        // Query depends on how that value compares with "Adresse".
        TblSeniorBezugspersonen bezug = new()
        {
            BpersonId = personId,
            Beziehung = Vars.NoBezug,
            SeniorId = entityId
        };
        uow.Context.TblSeniorBezugspersonens.Add(bezug);

        await uow.Commit();
        return bezug;
    }

    public async Task<List<ITblXXXBezugspersonen>> Query(UnitOfWork uow, int entityId)
    {
        List<ITblXXXBezugspersonen> addr = await uow.GetTdLock(
            () => uow.Context.TblSeniorBezugspersonens
                .Where(x => x.SeniorId == entityId && x.Beziehung == "Adresse").Include(x => x.Bperson)
                .OrderBy(x => x.Bperson.Nachname).ThenBy(x => x.Bperson.Vorname).ToListAsync<ITblXXXBezugspersonen>());
        List<ITblXXXBezugspersonen> others = await uow.GetTdLock(
            () => uow.Context.TblSeniorBezugspersonens
                .Where(x => x.SeniorId == entityId && x.Beziehung != "Adresse").Include(x => x.Bperson)
                .OrderBy(x => x.Bperson.Nachname).ThenBy(x => x.Bperson.Vorname).ToListAsync<ITblXXXBezugspersonen>());

        // With one address row and one other row, the result is the address row followed by the
        // other; the ?? others fallback only applies if addr were null.
        return addr?.Union(others)?.ToList() ?? others;
    }

    public async Task Remove(UnitOfWork uow, ITblXXXBezugspersonen entity)
    {
        // The cast throws InvalidCastException unless entity is a TblSeniorBezugspersonen; the
        // Commit after it writes the deletion.
        uow.Context.TblSeniorBezugspersonens.Remove((TblSeniorBezugspersonen)entity);
        await uow.Commit();
    }
    #endregion
}
