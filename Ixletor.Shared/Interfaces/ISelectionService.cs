using Ixletor.Shared.Models;

namespace Ixletor.Shared.Interfaces;

/// <summary>
/// Stellt zentrale Funktionalität zur Verfügung, um aktuell ausgewählte
/// Elemente und Selektionmenüs zu aktualisieren.
/// </summary>
public interface ISelectionService
{
    /// <summary>
    /// Liefert die IDs der aktuell ausgewählten Senioren.
    /// </summary>
    Task<int[]> GetSelectedSeniorIdsAsync();

    /// <summary>
    /// Liefert die IDs der aktuell ausgewählten Adressen.
    /// </summary>
    Task<int[]> GetSelectedAddressIdsAsync();

    /// <summary>
    /// Setzt die IDs der aktuell ausgewählten Adressen neu.
    /// </summary>
    Task SetSelectedAddressIdsAsync(int[] ids);

    /// <summary>
    /// Zeigt das Adressauswahlmenü an.
    /// </summary>
    Task ShowAddressSelection();

    /// <summary>
    /// Ändert die derzeitig einzige Auswahl auf eine Adresse.
    /// </summary>
    /// <param name="addressId">Id der zu wählenden Adresse.</param>
    Task ChangeToAddress(int addressId);

    /// <summary>
    /// Entfernt einen Eintrag aus der Auswahl.
    /// </summary>
    Task RemoveEntryFromSelection(SelectionType type, int id);

    /// <summary>
    /// Event für geänderte Selektion
    /// </summary>
    event EventHandler<int[]> OnSeniorIdsChanged;

    /// <summary>
    /// Event für geänderte Adresseselektion
    /// </summary>
    event EventHandler<int[]> OnAddressesChanged;
}
