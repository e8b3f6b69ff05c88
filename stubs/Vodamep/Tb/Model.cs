// Stand-in for the Vodamep library: only the members dalnono, Ixletor.AppV and Ixletor.App use.
using Google.Protobuf.Collections;
using Vodamep.ReportBase;

namespace Vodamep.Tb.Model;

public class TbReport : IReport
{
    public Institution Institution { get; set; } = new();
    public DateTime FromD { get; set; }
    public DateTime ToD { get; set; }
    public RepeatedField<Person> Persons { get; } = new();
    public RepeatedField<Activity> Activities { get; } = new();
    public ReportType ReportType => ReportType.Tb;

    IInstitution IReport.Institution => Institution;
    IList<IPerson> IReport.Persons => Persons.ToList<IPerson>();
}

public class Institution : IInstitution
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
}

public class Person : IPerson
{
    public string Id { get; set; } = "";
    public string FamilyName { get; set; } = "";
    public string GivenName { get; set; } = "";
    public DateTime BirthdayD { get; set; }
    public Gender Gender { get; set; }
    public string Postcode { get; set; } = "";
    public string City { get; set; } = "";
    public string Nationality { get; set; } = "";
    public CareAllowance CareAllowance { get; set; }
    public override string ToString() => $"{FamilyName} {GivenName}";
}

public class Activity
{
    public string PersonId { get; set; } = "";
    public double HoursPerMonth { get; set; }
    public override string ToString() => $"{HoursPerMonth} Stunden";
}

public enum Gender { Unknown, Male, Female, Other, Inter, Our }
public enum CareAllowance { Unknown, LevelI, LevelII, LevelIII, LevelIV, LevelV, LevelVI, LevelVII, YesNoReceived, NoInformation, InProcess, No }
