namespace Ixletor.Shared.Models;

/// <summary>
/// Ein Menüpunkt für die Hauptanwendung: Titel, Menügruppe, Adresse der Seite (Routenvorlage mit Platzhaltern wie
/// {SeniorId:int}, die die Hauptanwendung mit der Auswahl füllt) und die Auswahlen, die die Seite braucht
/// (<see cref="Constants.Features"/>).
/// </summary>
public record NavigationItem(string Title, string Group, string? Url, params string[] Features);
