using Dapper;

namespace Ixletor.Db.Services;

/// <summary>
/// Scope of a setting; the value is tblEinstellungText.Typ. The code names each scope under
/// several names, and the same setting is read under different ones (VodamepSettings:&lt;name&gt;
/// as GlobalVar, User, Wahr, Typ, tdcWPF ...), so these are synonyms: 1 = for the whole tenant,
/// 2 = per user (Benutzer column).
/// </summary>
public enum tdcEinstellung
{
    tdcTenant = 1,
    globalt = 1,
    GlobalVar = 1,
    Allgemein = 1,
    AktuelleWerte = 1,
    MandantSenior = 1,
    Mandant = 1,
    KlientenAbwesenheit = 1,
    DatamodulAppSettings = 1,
    Typ = 1,
    Wahr = 1,
    basParType = 1,
    User = 1,
    tdcWPF = 1,
    CurBenutzer = 2,
    tdcBenutzer = 2,
    DatamodulUserSettings = 2,
}

public interface ISettingService
{
    /// <summary>The setting's text converted to T; "" (or default) when it is not set.</summary>
    Task<T> Einstellung<T>(string name, tdcEinstellung scope);

    /// <summary>The setting read as a <see cref="BasPar"/>; empty when it is not set.</summary>
    Task<BasPar> EinstellungBasPar(string name, tdcEinstellung scope);

    /// <summary>Stores the setting; per-user scopes store it for <paramref name="user"/>, or the signed-in user when none is given.</summary>
    Task SaveEinstellung<T>(string name, tdcEinstellung scope, T value, string? user = null);
}

/// <summary>Settings in tblEinstellungText(Typ, Bezeichnung, Wert, Benutzer) of the tenant database.</summary>
public class SettingService : ISettingService
{
    private const string CurrentUser = "(SELECT Benutzername FROM tblPfleger WHERE PflegerID = @pflegerId)";
    private readonly DataContext _dataContext;

    public SettingService(DataContext dataContext)
    {
        _dataContext = dataContext;
    }

    public async Task<T> Einstellung<T>(string name, tdcEinstellung scope)
    {
        var text = await Read(name, scope);
        if (typeof(T) == typeof(string))
            return (T)(object)(text ?? string.Empty);
        if (string.IsNullOrEmpty(text))
            return default!;
        var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        return (T)Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
    }

    public async Task<BasPar> EinstellungBasPar(string name, tdcEinstellung scope) => new(await Read(name, scope));

    public async Task SaveEinstellung<T>(string name, tdcEinstellung scope, T value, string? user = null)
    {
        var wert = value is BasPar b ? b.getStringForDb()
            : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
        bool perUser = scope == tdcEinstellung.CurBenutzer;
        var pflegerId = await _dataContext.GetPflegerId();
        var benutzer = !perUser ? "NULL" : string.IsNullOrEmpty(user) ? CurrentUser : "@user";
        var match = perUser ? $"Benutzer = {benutzer}" : "Benutzer IS NULL";
        using var uow = await _dataContext.GetUow();
        await uow.GetTdLock2(async con =>
        {
            var p = new { typ = (int)scope, name, wert, user, pflegerId };
            if (await con.ExecuteAsync($"UPDATE tblEinstellungText SET Wert = @wert WHERE Typ = @typ AND Bezeichnung = @name AND {match}", p) == 0)
                await con.ExecuteAsync($"INSERT INTO tblEinstellungText (Typ, Bezeichnung, Wert, Benutzer) VALUES (@typ, @name, @wert, {benutzer})", p);
            return true;
        });
    }

    private async Task<string?> Read(string name, tdcEinstellung scope)
    {
        bool perUser = scope == tdcEinstellung.CurBenutzer;
        var pflegerId = await _dataContext.GetPflegerId();
        using var uow = await _dataContext.GetUow();
        return await uow.GetTdLock2(async con => (await con.QueryAsync<string?>(
            $"SELECT Wert FROM tblEinstellungText WHERE Typ = @typ AND Bezeichnung = @name AND {(perUser ? "Benutzer = " + CurrentUser : "Benutzer IS NULL")}",
            new { typ = (int)scope, name, pflegerId })).FirstOrDefault());
    }
}
