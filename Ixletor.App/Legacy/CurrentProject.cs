/*
 * Fixed project settings. Name is always "tdVerwaltung", IsPflege is always false, and
 * tdFormInProject accepts any name. IsVerwaltung and IsAbrechnung are writable fields that start
 * as true and false.
 */
namespace Ixletor.App.Legacy {
  public class CurrentProject {
    public string Name {
      get {
        return "tdVerwaltung";
      }
    }
    public bool IsVerwaltung = true;
    public bool IsPflege {
      get {
        return false;
      }
    }
    public bool IsAbrechnung = false;

    public bool tdFormInProject(string name) {
      return true;
    }

  }

}
