/*
 * Looks up the user name of the caregiver whose ID the SQL Server session context holds under
 * PflegerId, using a unit of work from the DataContext.
 */
using System.Data.Common;
using System.Linq;
using Dapper;
using Ixletor.Db.Services;

namespace Ixletor.App.Legacy;

public class tdCurBenutzer
{
    private DataContext _dataContext;
    public tdCurBenutzer(DataContext dataContext)
    {
        _dataContext = dataContext;
    }

    public async Task<string> Benutzername()
    {
        string strName = string.Empty;
        using (var uow = await _dataContext.GetUow())
        {
            var result = await uow.GetTdLock2<string>(async cn => (await cn.QueryAsync(
                "SELECT Benutzername as Username from tblPfleger p where p.PflegerID = convert(int, SESSION_CONTEXT(N'PflegerId'))"))
                .Select(x => (string)x.Username).SingleOrDefault(), null);

            // Null when no row matches, because SingleOrDefault then replaces the empty default.
            strName = await result;
        }

        return strName;
    }
}
