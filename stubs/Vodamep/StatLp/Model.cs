// Stand-in for the Vodamep library: only the members dalnono, Ixletor.AppV and Ixletor.App use.
using Google.Protobuf.Collections;
using Vodamep.ReportBase;

namespace Vodamep.StatLp.Model;

public class StatLpReport : IReport
{
    public Institution Institution { get; set; } = new();
    public DateTime FromD { get; set; }
    public DateTime ToD { get; set; }
    public RepeatedField<Person> Persons { get; } = new();
    public RepeatedField<Stay> Stays { get; } = new();
    public RepeatedField<Admission> Admissions { get; } = new();
    public RepeatedField<Leaving> Leavings { get; } = new();
    public RepeatedField<Attribute> Attributes { get; } = new();
    public ReportType ReportType => ReportType.StatLp;

    IInstitution IReport.Institution => Institution;
    IList<IPerson> IReport.Persons => Persons.ToList<IPerson>();

    public void AddAdmission(Admission admission) => Admissions.Add(admission);
    public void AddLeaving(Leaving leaving) => Leavings.Add(leaving);
    public void AddAttribute(Attribute attribute) => Attributes.Add(attribute);

    /// <summary>
    /// Groups the stays of one person. A group still running at the report end has no To.
    /// </summary>
    public IEnumerable<GroupedStay> GetGroupedStays(string personId, GroupedStay.SameTypeGroupMode mode = GroupedStay.SameTypeGroupMode.DateAndType)
    {
        var groups = Stays.Where(x => x.PersonId == personId).OrderBy(x => x.FromD).GetGroupedStays(mode).ToArray();
        foreach (var group in groups.Where(g => g.To >= ToD))
            group.To = null;
        return groups;
    }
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
    public override string ToString() => $"{FamilyName} {GivenName}";
}

public class Stay
{
    public string PersonId { get; set; } = "";
    public DateTime FromD { get; set; }
    public DateTime ToD { get; set; }
    public AdmissionType Type { get; set; }
    public override string ToString() => $"{FromD:dd.MM.yyyy} - {ToD:dd.MM.yyyy}";
}

public class Admission
{
    public string PersonId { get; set; } = "";
    public DateTime AdmissionDateD { get; set; }
    public Gender Gender { get; set; }
    public string LastPostcode { get; set; } = "";
    public string LastCity { get; set; } = "";
    public string Nationality { get; set; } = "";
    public AdmissionLocation HousingTypeBeforeAdmission { get; set; }
    public string OtherHousingType { get; set; } = "";
    public bool HospitalEmergency { get; set; }
    public bool AftercareInstitution { get; set; }
    public bool GeriatricRehabilitation { get; set; }
    public MainAttendanceRelation MainAttendanceRelation { get; set; }
    public MainAttendanceCloseness MainAttendanceCloseness { get; set; }
    public RepeatedField<Service> Services { get; } = new();
    public RepeatedField<PersonalChange> PersonalChanges { get; } = new();
    public string PersonalChangeOther { get; set; } = "";
    public RepeatedField<SocialChange> SocialChanges { get; } = new();
    public string SocialChangeOther { get; set; } = "";
    public HousingReason HousingReason { get; set; }
    public string HousingReasonOther { get; set; } = "";
    public bool FinancePersonalContributions { get; set; }
    public override string ToString() => $"Aufnahme am {AdmissionDateD:dd.MM.yyyy}";
}

public class Leaving
{
    public string PersonId { get; set; } = "";
    public DateTime LeavingDateD { get; set; }
    public LeavingReason LeavingReason { get; set; }
    public DeathLocation DeathLocation { get; set; }
    public DischargeLocation DischargeLocation { get; set; }
    public string DischargeLocationOther { get; set; } = "";
    public DischargeReason DischargeReason { get; set; }
    public string DischargeReasonOther { get; set; } = "";
}

public class Attribute
{
    public string PersonId { get; set; } = "";
    public DateTime FromD { get; set; }
    public Finance Finance { get; set; }
    public CareAllowance CareAllowance { get; set; }
    public CareAllowanceArge CareAllowanceArge { get; set; }
}

/// <summary>
/// One kind of stay under every name the callers use: the names on one line share their value.
/// </summary>
public enum AdmissionType
{
    None = 0, Kurzzeitpflege = 0, Unknown = 0,
    Permanent = 1, LongTerm = 1, Regular = 1, Dauerpflege = 1, AssistanceInLivingAndCare = 1,
    Holiday = 2, ShortTerm = 2, Vacation = 2, Urlaubsaufenthalt = 2, AssistanceInAcuteCare = 2,
    Transition = 3, Transient = 3, Uebergangspflege = 3, Transitional = 3, ShortTermCareAfterHospital = 3,
    Covid19 = 4, Covid = 4, Isolation = 4, EmergencyRelief = 4,
    Remobil = 5, Remobilization = 5, Remobilisation = 5, RehabilitationBeforeBasicCare = 5,
    UberleitungKarenz = 6, Rehab = 6, TransitionFromHospital = 6, Ueberleitungspflege = 6, T195Bett = 6, RehabilitationAfterAcuteCare = 6,
}

public enum Gender { None, Male, Female, Diverse, IndifferentGender, ChoseNotToSay }
public enum AdmissionLocation { NotSet, HomeAlone, HomeNotAlone, HomeAmbulant, SeniorsHome, NursingHome, HospitalRankweil, DrugRehabilitation, Disabilities, Homelessness, SupportedLiving, Other, NoInfomation }
public enum DischargeLocation { None, HomeAlone, HomeNotAlone, HomeAmbulant, SeniorsHome, NursingHome, HospitalRankweil, DrugRehabilitation, Disabilities, Homelessness, SupportedLiving, Other, NoInfomation }
public enum MainAttendanceRelation { None, Partner, Child, RelatedPerson, UnrelatedPerson, NoMainAttendancePerson, NoInformation }
public enum MainAttendanceCloseness { None, InTheFlat, InTheHouse, InAnotherHouseLtEqTo30Min, InAnotherHouseGt30Min, NoMainAttendancePerson, NoInformation }
public enum Service { HomeCare, DayCare, MobileAssistance, MealsOnWheels, SocialPsychiatry, DrugAssistance, DisabilityAssistance, HomelessnessAssistance, TherapeuticServices, PrivatelyPaidCare, PrivatelyPaidCareHours }
public enum PersonalChange { OwnWish, FailureOfTheMainCareProvider, IncreasedNeedForCare, IncreasedPhysicalCareNeeds, IncreasedPsychologicalCareNeeds, IncreasedAddictionCareNeeds, RiskOfNeglect }
public enum SocialChange { NoRelativeCarers, MissingMeals, NoSupervision, NoCareService, NoHomeNursing }
public enum HousingReason { NoInformation, HeatingProblems, BarriersInAccess, NoCareFriendlyBathRooms, BarriersInAccomodation, Other }
public enum LeavingReason { None, Died, Discharged }
public enum DeathLocation { None, Hospital, Careinstitution }
public enum DischargeReason { None, Ende, IncreasedCareRequirements, CaringLessRequired, OwnWish, OtherReason }
public enum Finance { None, Personal, SocialAssistance, SocialAssistenceApplication }
public enum CareAllowance { None, StufeOne, StufeTwo, StufeThree, StufeFour, StufeFive, StufeSix, StufeSeven, StufeUnknown, NoInformation, InConsideration, NoCareAllowance }
public enum CareAllowanceArge { None, StufeOne, StufeTwo, StufeThree, StufeFour, StufeFive, StufeSix, StufeSeven, StufeEight }

/// <summary>
/// Stays of one person that follow each other without a free day, taken as one stay from admission to leaving.
/// </summary>
public class GroupedStay
{
    public enum SameTypeGroupMode
    {
        /// <summary>Consecutive stays join only while their type stays the same; overlapping stays are an error.</summary>
        DateAndType = 0,
        /// <summary>Consecutive or overlapping stays join whatever their type.</summary>
        Merge = 1,
        /// <summary>As DateAndType, but an overlap is no error: the earlier stay is cut where the later one begins.</summary>
        SplitByTo = 2,
    }

    public DateTime From { get; set; }
    public DateTime? To { get; set; }
    public Stay[] Stays { get; set; } = [];
}

public static class StayExtensions
{
    /// <summary>
    /// Groups stays (of one person) ordered by start. A stay that begins on the day its predecessor ends
    /// or the day after continues the group.
    /// </summary>
    public static IEnumerable<GroupedStay> GetGroupedStays(this IEnumerable<Stay> stays, GroupedStay.SameTypeGroupMode mode = GroupedStay.SameTypeGroupMode.DateAndType)
    {
        var result = new List<GroupedStay>();
        var current = new List<Stay>();
        var end = DateTime.MinValue;
        foreach (var stay in stays.OrderBy(x => x.FromD))
        {
            if (stay.ToD < stay.FromD)
                throw new InvalidOperationException($"Der Aufenthalt vom {stay.FromD:dd.MM.yyyy} endet vor seinem Beginn ({stay.ToD:dd.MM.yyyy}).");
            if (current.Count > 0 && stay.FromD < end)
            {
                if (mode == GroupedStay.SameTypeGroupMode.DateAndType)
                    throw new InvalidOperationException($"Die Aufenthalte vom {current[^1].FromD:dd.MM.yyyy} und vom {stay.FromD:dd.MM.yyyy} überschneiden sich.");
                if (mode == GroupedStay.SameTypeGroupMode.SplitByTo)
                    current[^1] = Copy(current[^1], current[^1].FromD, stay.FromD);
            }
            var joins = current.Count > 0 && stay.FromD.Date <= end.Date.AddDays(1)
                && (mode == GroupedStay.SameTypeGroupMode.Merge || stay.Type == current[^1].Type);
            if (current.Count > 0 && !joins)
            {
                result.Add(Group(current));
                current = new List<Stay>();
            }
            current.Add(stay);
            end = current.Max(x => x.ToD);
        }
        if (current.Count > 0)
            result.Add(Group(current));
        return result;
    }

    /// <summary>
    /// Cuts the stays at <paramref name="to"/>: stays beginning later are left out, stays running past it end there.
    /// </summary>
    public static IEnumerable<Stay> Clip(this IEnumerable<Stay> stays, DateTime to) =>
        stays.Where(x => x.FromD <= to).Select(x => x.ToD > to ? Copy(x, x.FromD, to) : x);

    private static GroupedStay Group(List<Stay> stays) => new()
    {
        From = stays[0].FromD,
        To = stays.Max(x => x.ToD),
        Stays = stays.ToArray(),
    };

    private static Stay Copy(Stay stay, DateTime from, DateTime to) =>
        new() { PersonId = stay.PersonId, FromD = from, ToD = to, Type = stay.Type };
}
