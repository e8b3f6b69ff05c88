/*
 * Maps named permissions onto the bits of one 64-bit value and connects that value to ASP.NET Core
 * authorization. A role counts as held only when all of its bits are set, and higher roles repeat
 * the bits of the roles they build on. PermissionPolicyProvider turns policy names into
 * PermissionRequirement objects. PermissionAuthorizationHandler then checks each requirement
 * against the user's "pvalue" claim through HasPermission. PermissionDefinition converts between
 * values, role names and RoleGroup presets.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Options;
using System.Security.Claims;
using Ixletor.Db.RestApi;


namespace Ixletor.App.Permissions;

/// <summary>
/// Succeeds the requirement when the user's value holds the named role; otherwise it leaves the
/// requirement unmet without calling Fail, so another handler may still succeed it.
/// </summary>
internal class PermissionAuthorizationHandler : AuthorizationHandler<PermissionRequirement>
{
    private Microsoft.AspNetCore.Http.IHttpContextAccessor _contextAccessor;
    public PermissionAuthorizationHandler(Microsoft.AspNetCore.Http.IHttpContextAccessor _httpContextAccessor)
    {
        _contextAccessor = _httpContextAccessor;
    }

    protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, PermissionRequirement requirement)
    {
        if (context.User.HasPermission(requirement.Permission))
        {
            context.Succeed(requirement);
        }
        return Task.CompletedTask;
    }
}


/// <summary>
/// Preset used by AddGroup: the bits of AddRoles are set, then the bits of RemoveRoles are cleared;
/// names that are not Roles members contribute nothing.
/// </summary>
public record RoleGroup(string Name, string[] AddRoles, string[] RemoveRoles);

public static class PermissionDefinition
{
    /// <summary>
    /// A member's value includes the bits of the roles it depends on: td201Einstellung 0x7 contains
    /// td200Verwaltung 0x3, which contains td100Anmeldung 0x1, while the Deny members are single
    /// bits.
    /// </summary>
    public enum Roles : long
    {
        td100Anmeldung = 0x0000_0000_0000_0001,

        td200Verwaltung = 0x0000_0000_0000_0003,
        td201Einstellung = 0x0000_0000_0000_0007,

        td210AdresseZugang = 0x0000_0000_0000_000B,
        td211AdresseÄndern = 0x0000_0000_0000_001B,

        td220MitarbeitZugang = 0x0000_0000_0000_0023,
        td221MitarbeitÄndern = 0x0000_0000_0000_0063,

        td230KlientZugang = 0x0000_0000_0000_0083,
        td231KlientÄndern = 0x0000_0000_0000_0183,
        td231KlientÄndernDenyAbwesenheit = 0x0000_0000_0000_0200,
        td231KlientÄndernDenyAdresse = 0x0000_0000_0000_0400,
        td231KlientÄndernDenyBelegung = 0x0000_0000_0000_0800,
        td231KlientÄndernDenyPflegestufe = 0x0000_0000_0000_1000,
        td231KlientÄndernDenyStammdaten = 0x0000_0000_0000_2000,
        td232KlientImport = 0x0000_0000_0000_4183,
        td233KlientIGKMeldung = 0x0000_0000_0000_8183,

        td300Pflege = 0x0000_0000_0001_0000,
        td310PflegeDoku = 0x0000_0000_0003_0000,
        td310PflegeDokuDenyNotiz = 0x0000_0000_0004_0000,
        td311PflegeÄndern = 0x0000_0000_0209_0000, // 34_144_256
        td312PflegePlanung = 0x0000_0000_0299_0000,
        td313PflegeVerwalten = 0x0000_0000_0021_0000,
        td314PflegeZuständig = 0x0000_0000_0041_0000,
        td315PflegeAufträge = 0x0000_0000_0289_0000,
        td316PflegeBilddoku = 0x0000_0000_0309_0000,
        td317PflegeDatenerfassung = 0x0000_0000_0201_0000,
        td318PflegeELGA = 0x0000_0000_0401_0000,

        td320PflegeMediEintrag = 0x0000_0000_0801_0000,
        td320PflegeMedikamentAnzeigen = 0x0000_0000_1001_0000,
        td321PflegeMediUnterzeichnen = 0x0000_0000_2801_0000,

        td400PEP = 0x0000_0000_4000_0000,
        td401Einstellung = 0x0000_0000_C000_0000,
        td403AlleGruppen = 0x0000_0001_4000_0000,

        td410DienstplanZugang = 0x0000_0002_4000_0000,  // 9_663_676_416
        td410DPPlanen = 0x0000_0006_4000_0000,  // 26_843_545_600
        td411DienstplanISTWunschEigen = 0x0000_0008_0000_0000,  // 34_359_738_368
        td411DPPlanenPlan = 0x0000_0010_0000_0000,  // 68_719_476_736
        td412DienstplanISTAndere = 0x0000_0020_0000_0000,  // 137_438_953_472
        td413DienstplanPlanen = 0x0000_0040_0000_0000,  // 274_877_906_944

        td420Analyse = 0x0000_0080_0000_0000, // 549_755_813_888

        td430KalkulationEigene = 0x0000_0100_0000_0000, // 1099 mrd
        td431KalkulationAndere = 0x0000_0200_0000_0000, // 2199 mrd

        td440AusbildungZugang = 0x0000_0400_0000_0000, // 4398 mrd
        td441AusbildungÄndern = 0x0000_0800_0000_0000, // 8796 mrd

        td450TätigkeitZugang = 0x0000_1000_0000_0000, // 17592 mrd
        td451TätigkeitÄndern = 0x0000_2000_0000_0000, // 35184 mrd

        td510MedikamentEintrag = 0x0000_4000_1001_0000,
        td511MedikamentUnterzeichnen = 0x0000_C000_1001_0000,

        td600Abrechnung = 0x0001_0000_0000_0000,
        td601Einstellung = 0x0002_0000_0000_0000,
        td610KlientAbrechnen = 0x0004_0000_0000_0000,  // 1_125_899_906_842_624
        td620Kassabuch = 0x0008_0000_0000_0000,// 2_251_799_813_685_248

        td700DBV = 0x0010_0000_0000_0000, // 4_503_599_627_370_496
        td701DBVDatenLöschen = 0x0020_0000_0000_0000, // 9_007_199_254_740_992

        td800Standard = 0x0040_0000_0000_0000, // 18_014_398_509_481_984
        td801StandardKatalogVerwalten = 0x0080_0000_0000_0000, // 36_028_797_018_963_968
    }

    /// <summary>
    /// Exact, case-sensitive lookup from member name to value; callers treat a name that is not
    /// found as contributing no bits.
    /// </summary>
    public static Dictionary<string, long> RoleValues =
        Enum.GetValues<Roles>().ToDictionary(x => $"{x}", x => (long)x);

    /// <summary>
    /// Lists every role whose bits are all set, so implied prerequisites appear too: 0x7 yields
    /// td100Anmeldung, td200Verwaltung and td201Einstellung.
    /// </summary>
    public static string[] GetRoleNames(long value)
        => Enum.GetValues<Roles>()
            .Where(x => (value & (long)x) == (long)x)
            .Select(x => $"{x}").ToArray();

    /// <summary>
    /// Returns the presets from all that fit value, in their order in all, followed by a
    /// single-role group for each held role not already covered. Coverage is expanded through
    /// GetRoleNames, so prerequisites implied by a chosen group are not listed again.
    /// </summary>
    public static RoleGroup[] GetRoleGroups(long value, RoleGroup[] all)
    {
        var roleGroups = GetRoleGroups_internal(value, all).Reverse().ToList();
        var selectedRolesForValue = GetRoleNames(
            GetPermissionValue(roleGroups.SelectMany(x => x.AddRoles).Distinct().ToArray()));
        var allRoles = GetRoleNames(value);

        var not4Groups = allRoles.Except(selectedRolesForValue).ToArray();
        roleGroups.AddRange(not4Groups.Select(x => new RoleGroup(x, new[] { x }, [])));

        return roleGroups.ToArray();
    }

    /// <summary>
    /// Walks all from last to first. A group with RemoveRoles is skipped when value has any of
    /// those bits; otherwise those bits join mask and are ignored in the add check of this group
    /// and of every group visited later. A group whose add bits are all masked therefore matches.
    /// </summary>
    private static IEnumerable<RoleGroup> GetRoleGroups_internal(long value, RoleGroup[] all)
    {
        long mask = 0L;

        foreach (var x in all.Reverse())
        {
            if (x.RemoveRoles.Length > 0)
            {
                var addRemove = GetPermissionValue(x.RemoveRoles);
                if ((value & addRemove) != 0)
                    continue;
                mask |= addRemove;
            }

            var addValue = GetPermissionValue(x.AddRoles) & ~mask;
            if ((addValue & value) == addValue)
                yield return x;
        }
    }

    /// <summary>
    /// ORs the values of the known names, ignoring unknown ones; a null or empty sequence gives 0.
    /// </summary>
    public static long GetPermissionValue(IEnumerable<string> roles)
    {
        if (roles is null)
            return 0L;
        return roles.Aggregate(0L, (v, group) => RoleValues.TryGetValue(group, out var rv) ? v | rv : v);
    }

    /// <summary>
    /// False for an unknown name; otherwise true only when every bit of the role is set in pvalue.
    /// </summary>
    public static bool IsInRole(string role, long pvalue) =>
        RoleValues.TryGetValue(role, out var v) && (pvalue & v) == v;

    /// <summary>
    /// Folds the groups left to right from 0, so a later group can set bits that an earlier one
    /// cleared; null gives 0.
    /// </summary>
    public static long PermissionOfGroups(RoleGroup[] groups)
    {
        if (groups is null)
            return 0L;

        return groups.Aggregate(0L, AddGroup);
    }
    public static long AddGroup(long value, RoleGroup group)
    {
        if (group.AddRoles.Length > 0)
            value |= GetPermissionValue(group.AddRoles);
        // Clears every bit of each removed role, including bits it shares with prerequisite roles.
        if (group.RemoveRoles.Length > 0)
            value &= ~GetPermissionValue(group.RemoveRoles);

        return value;
    }
    /// <summary>
    /// Rebuilds the value from role names, so bits belonging to no fully held role are dropped and
    /// an unknown roleName adds nothing.
    /// </summary>
    public static long AddRole(long value, string roleName)
        => GetPermissionValue(GetRoleNames(value).Union([roleName]));

    /// <summary>
    /// Drops roleName and every held role containing all its bits, keeping prerequisites: removing
    /// td200Verwaltung (0x3) from 0x7 keeps td100Anmeldung but drops td201Einstellung, giving 0x1.
    /// An unknown name returns value unchanged.
    /// </summary>
    public static long RemoveRole(long value, string roleName)
    {
        var rolePValue = RoleValues.TryGetValue(roleName, out var v) ? v : 0L;
        if (rolePValue == 0)
            return value;

        var allRoles = GetRoleNames(value);
        var notToRemove = allRoles.Where(x =>
        {
            var roleValue = RoleValues.TryGetValue(x, out var rv) ? rv : 0L;
            return (roleValue & rolePValue) != rolePValue;
        });
        return GetPermissionValue(notToRemove);
    }

}

public static class PermissionDefinitionExtensions
{
    /// <summary>
    /// Only the first "pvalue" claim is read; a missing or non-numeric claim counts as 0, which
    /// holds no role.
    /// </summary>
    public static bool HasPermission(this ClaimsPrincipal principal, string role)
    {
        if (principal is null || string.IsNullOrWhiteSpace(role))
            return false;

        var values = principal.Claims.Where(c => c.Type == "pvalue").Select(c => c.Value);
        var x = values.FirstOrDefault() is string y && long.TryParse(y, out var z) ? z : 0;
        return PermissionDefinition.IsInRole(role, x);
    }

    public static async Task<bool> HasPermission(this AuthenticationStateProvider asp, string role)
    {
        var user = await asp.GetAuthenticationStateAsync();
        return user?.User?.HasPermission(role) == true;
    }

    public static bool HasPermission(this Microsoft.AspNetCore.Http.HttpContext httpContext, string role)
       => httpContext?.User?.HasPermission(role) ?? false;

    public static async Task<int> PflegerID(this AuthenticationStateProvider asp)
    {
        var user = (await asp.GetAuthenticationStateAsync()).User;
        var pID = ClaimsHelper.SplitSubject(user).Id;
        return pID;
    }
}

internal class PermissionRequirement(string permission) : IAuthorizationRequirement
{
    public string Permission { get; } = permission;
}

/// <summary>
/// Creates permission policies from their names on demand, so they need no prior registration;
/// other names go to the default provider.
/// </summary>
public class PermissionPolicyProvider(IOptions<AuthorizationOptions> options) : IAuthorizationPolicyProvider
{
    public DefaultAuthorizationPolicyProvider FallbackPolicyProvider { get; } = new DefaultAuthorizationPolicyProvider(options);

    public Task<AuthorizationPolicy> GetDefaultPolicyAsync() =>
        FallbackPolicyProvider.GetDefaultPolicyAsync();

    public async Task<AuthorizationPolicy> GetPolicyAsync(string policyName)
    {
        // The pattern is not anchored, so any name containing td, three digits and one more
        // character qualifies.
        if (System.Text.RegularExpressions.Regex.IsMatch(policyName, @"td[0-9]{3}.+"))
        {
            var policy = new AuthorizationPolicyBuilder([]);
            // "td200Verwaltung, td210AdresseZugang" becomes one requirement per name, and a policy
            // is granted only when all its requirements succeed. Spaces are stripped only in this
            // branch.
            if (policyName.Contains(','))
            {
                policyName = policyName.Replace(" ", string.Empty);
                var parts = policyName.Split(',');
                policy.AddRequirements(parts.Select(x => (IAuthorizationRequirement)new PermissionRequirement(x)).ToArray());
            }
            else
            {
                policy.AddRequirements(new PermissionRequirement(policyName));
            }
            return policy.Build();
        }

        var retrieved = await FallbackPolicyProvider.GetPolicyAsync(policyName);
        return retrieved;
    }

    public async Task<AuthorizationPolicy> GetFallbackPolicyAsync()
    {
        var retrieved = await FallbackPolicyProvider.GetDefaultPolicyAsync();
        return retrieved;
    }
}
