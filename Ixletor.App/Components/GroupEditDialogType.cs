/*
 * Selects which kind of group the group edit dialog loads, creates and deletes.
 */
namespace Ixletor.App.Components;

public enum GroupEditDialogType
{
    Group = 0,
    Team = 1,
    Person = 2,
}
