/*
 * Looks up the username of the employee whose ID the SQL Server session context holds under the
 * key 'PflegerId'.
 */
using System.Data;
using System.Data.Common;
using Dapper;
using Microsoft.AspNetCore.Components;
using Ixletor.Db.Services;
using static Dapper.SqlMapper;

namespace Ixletor.App.Legacy
{
	public class tdCurBenutzer
	{
		private DataContext _dataContext;

		public tdCurBenutzer(DataContext dataContext)
		{
            _dataContext = dataContext;
		}

		public async Task<string> Benutzername()
		{
			string Results = string.Empty;

			using (var uow = await _dataContext.GetUow())
			{
				Results = await uow.GetTdLock2<string>(async Task<string> (con) =>
				  {
					  string result = string.Empty;
					  var res = await con.QueryAsync($"SELECT Benutzername as Username from tblPfleger p where p.PflegerID = convert(int, SESSION_CONTEXT(N'PflegerId'))");
					  // SingleOrDefault yields null when no employee matches and throws if more
					  // than one row comes back.
					  result = res.Select(x => (string)x.Username).SingleOrDefault();
					  return result;
				  });

			}
			return Results;
		}
	}

}
