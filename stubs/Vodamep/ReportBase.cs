// Stand-in for the Vodamep library: only the members dalnono, Ixletor.AppV and Ixletor.App use.
namespace Vodamep.ReportBase;

public enum ReportType
{
    None = 0,
    Mohi = 1,
    StatLp = 2,
    Tb = 3,
}

public interface IInstitution
{
    string Id { get; }
    string Name { get; }
}

public interface IPerson
{
    string Id { get; }
    string FamilyName { get; }
    string GivenName { get; }
}

public interface IReport
{
    IInstitution Institution { get; }
    DateTime FromD { get; }
    DateTime ToD { get; }
    IList<IPerson> Persons { get; }
    ReportType ReportType { get; }
}
