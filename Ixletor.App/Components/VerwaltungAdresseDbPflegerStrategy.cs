/*
 * Stores and reads the links between a Pfleger record and TblBezugspersonen rows through the
 * IVerwaltungAdresseDbStrategy contract. Add and Remove change the TblPflegerBezugspersonens set
 * and commit the UnitOfWork at once. Query reads the same set under uow.GetTdLock and puts links
 * whose Beziehung is "Adresse" ahead of the others.
 */
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixletor.Db.Helpers;
using Ixletor.Db.Models;
using Ixletor.Db.Services;

namespace Ixletor.App.Components;

public class VerwaltungAdresseDbPflegerStrategy : IVerwaltungAdresseDbStrategy
{
    #region Instance methods
    public async Task<ITblXXXBezugspersonen> Add(UnitOfWork uow, int personId, int entityId)
    {
        TblBezugspersonen b = await uow.Context.FindAsync<TblBezugspersonen>(personId);

        // A new link gets Beziehung Vars.NoBezug rather than a chosen relation, and PflegerId
        // takes entityId; Query later places it by comparing that value with "Adresse".
        TblPflegerBezugspersonen bezug = new()
        {
            BpersonId = personId,
            Beziehung = Vars.NoBezug,
            PflegerId = entityId
        };
        uow.Context.TblPflegerBezugspersonens.Add(bezug);

        await uow.Commit();
        return bezug;
    }

    public async Task<List<ITblXXXBezugspersonen>> Query(UnitOfWork uow, int entityId)
    {
        // Both lists are fully loaded before Union runs.
        List<ITblXXXBezugspersonen> addr = await uow.GetTdLock(
            () => uow.Context.TblPflegerBezugspersonens
                .Where(x => x.PflegerId == entityId && x.Beziehung == "Adresse").Include(x => x.Bperson)
                .OrderBy(x => x.Bperson.Nachname).ThenBy(x => x.Bperson.Vorname).ToListAsync<ITblXXXBezugspersonen>());
        // The second query takes the other Beziehung values, so the two lists split the links;
        // both sort by Nachname, then Vorname.
        List<ITblXXXBezugspersonen> others = await uow.GetTdLock(
            () => uow.Context.TblPflegerBezugspersonens
                .Where(x => x.PflegerId == entityId && x.Beziehung != "Adresse").Include(x => x.Bperson)
                .OrderBy(x => x.Bperson.Nachname).ThenBy(x => x.Bperson.Vorname).ToListAsync<ITblXXXBezugspersonen>());

        // Union keeps the "Adresse" links first and the others after, each in its sorted order;
        // for example, address links A and B plus one other link C give A, B, C.
        return addr?.Union(others)?.ToList() ?? others;
    }

    public async Task Remove(UnitOfWork uow, ITblXXXBezugspersonen entity)
    {
        // The cast throws InvalidCastException unless entity is a TblPflegerBezugspersonen; the
        // deletion is only saved by the commit that follows.
        uow.Context.TblPflegerBezugspersonens.Remove((TblPflegerBezugspersonen)entity);
        await uow.Commit();
    }
    #endregion
}
