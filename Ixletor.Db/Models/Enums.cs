namespace Ixletor.Db.Models;

/// <summary>Bits of tblSenior.Status (1 NameGesperrt, 2 Ausgeblendet, 4 StatAuf, 8 FamHilfe, 16 HKP).
/// A new Klient gets 4, the default tdSQLBenutzer uses when no other status dominates.</summary>
public enum SeniorStatus : short
{
    Klient = 4,
}

/// <summary>tblBild.Status: the kind of owner of a picture.</summary>
public enum BildStatus
{
    klient = 32768,
}

public static class Defines
{
    /// <summary>tblSeniorBelegung.Status: bit 1 = vorhanden (a deleted stay keeps its row).</summary>
    public enum TblSeniorBelegungStatus
    {
        Vorhanden = 1,
    }
}
