namespace Ixletor.Db.Helpers;

public static class Vars
{
    /// <summary>
    /// Beziehung of a person link that is a relationship and not the postal address ("Adresse").
    /// </summary>
    public const string NoBezug = "Bezugsperson";
}
