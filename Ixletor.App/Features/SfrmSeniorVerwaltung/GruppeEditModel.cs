/*
 * Presents a senior's group memberships and all groups as simple ID and name pairs for selection
 * lists. Both arrays are rebuilt from the lists on every read, and their setters, like SeniorId's,
 * discard what is assigned.
 */
using Ixletor.Db.Models;

namespace Ixletor.App.Features.SfrmSeniorVerwaltung;

public class GruppeEditModel
{
    private readonly List<TblGruppeSenior> _entity_group;
    private readonly List<TblSeniorGruppe> _entity_senior;
    private readonly int _senior_id;
    private int _selected_own_group;
    private int _selected_all_group;

    public GruppeEditModel(List<TblGruppeSenior> entityGroup, List<TblSeniorGruppe> entitySenior, int seniorId)
    {
        _entity_group = entityGroup;
        _entity_senior = entitySenior;
        _senior_id = seniorId;
    }
    
    public Group[] OwnGroups
    {
        get
        {
            List<Group> list = new List<Group>();
            foreach (var item in _entity_senior)
            {
                // The name comes from the GruppeSenior navigation, which has to be loaded for this
                // to work.
                list.Add(new Group { ID = item.GruppeSeniorId, Name = item.GruppeSenior.Bezeichnung });
            }
            return list.ToArray();
        }
        // Assignments are ignored; the array always reflects the wrapped list.
        set { }
    }
    
    public Group[] allGroups
    {
        get
        {
            List<Group> list = new List<Group>();
            foreach (var item in _entity_group)
            {
                list.Add(new Group { ID = item.GruppeSeniorId, Name = item.Bezeichnung });
            }
            return list.ToArray();
        }
        set { }
    }
    
    /// <summary>
    /// Holds only the chosen group ID and changes neither list.
    /// </summary>
    public int SelectedOwnGroup
    {
        get => _selected_own_group;
        set => _selected_own_group = value;
    }
    
    public int SelectedAllGroup
    {
        get => _selected_all_group;
        set => _selected_all_group = value;
    }

    public int SeniorId
    {
        get => _senior_id;
        set { }
    }
    
    public class Group
    {
        public int ID {get;set;}
        public string Name {get;set;}
    }
}
