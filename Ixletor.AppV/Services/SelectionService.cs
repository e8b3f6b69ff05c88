/*
 * Provides a postal-code and location lookup plus a selection service that talks to the main
 * application through IMainAppMessageService. PlzLocationProvider loads its entries once from an
 * injected asynchronous source and answers prefix searches over them. SelectionService subscribes
 * to incoming messages when it is constructed and re-raises selection-change messages as events.
 * It asks the main application for selected ids through request/reply messages and sends commands
 * as one-way messages. Failures are logged and turned into an empty result or a quiet return.
 */
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Logging;
using Ixletor.Shared.Interfaces;
using Ixletor.Shared.Messages;
using Ixletor.Shared.Models;


namespace Ixletor.AppV.Services;

public class PlzLocationProvider
{
    private (string Plz, string Location)[] _entries;
    private string[] _plzLocationStrings;
    private Func<Task<IEnumerable<(string, string)>>> _provider;
    
    public PlzLocationProvider(Func<Task<IEnumerable<(string, string)>>> provider)
    {
        _provider = provider;
        // Init is not awaited. _entries and _plzLocationStrings stay null until the provider's
        // task completes, and both the searches and PlzLocationStrings depend on that. _provider
        // is cleared afterwards.
        Init();
    }

    public string[] PlzLocationStrings => _plzLocationStrings;

    /// <summary>
    /// Joins the two parts with one space only when both are present; otherwise it returns
    /// whichever part is non-empty, or an empty string.
    /// </summary>
    public string GetStringFromPlzLocation(string plz, string location)
    {
        if (string.IsNullOrEmpty(plz) == false && string.IsNullOrEmpty(location) == false)
            return plz + " " + location;

        if (string.IsNullOrEmpty(plz) && string.IsNullOrEmpty(location))
            return string.Empty;

        if (string.IsNullOrEmpty(plz))
            return location;

        return plz;
    }

    public (string Plz, string Location) GetPlzAndLocationFromValue(string value)
    {
        if (string.IsNullOrEmpty(value))
            return (string.Empty, string.Empty);

        value = value?.Trim() ?? string.Empty;
        var plz = string.Empty;
        var location = value;

        // Every part of the pattern is optional, so it matches at the start of any value. Leading
        // digits become plz and the text after any whitespace becomes location: "1010 Wien" gives
        // ("1010", "Wien") and "A1010" gives ("", "A1010").
        var plzLocMatch = System.Text.RegularExpressions.Regex.Match(value, @"([0-9]*)\s*(.*)");
        if (plzLocMatch.Success && plzLocMatch.Groups.Count == 3)
        {
            plz = plzLocMatch.Groups[1].Value;
            location = plzLocMatch.Groups[2].Value;
        }

        return (plz, location);
    }

    public string[] GetPlzLocationFromSearch(string input)
    {
        // input is a string like "1010 Wien" or "1010" or "Wien"
        var (Plz, Location) = GetPlzAndLocationFromValue(input);
        // A location-only search compares prefixes case-insensitively. A blank input also lands
        // here and, since every string starts with "", returns all entries.
        if (string.IsNullOrEmpty(Plz))
        {
            return _entries!.Where(x => x.Location.ToLower().StartsWith(Location.ToLower())).Select(x => x.Plz + " " + x.Location).ToArray();
        }

        if (string.IsNullOrEmpty(Location))
        {
            return _entries!.Where(x => x.Plz.StartsWith(Plz.ToLower())).Select(x => x.Plz + " " + x.Location).ToArray();
        }

        // With both parts given, both prefixes are compared case-sensitively.
        return _entries!.Where(x => x.Plz.StartsWith(Plz) && x.Location.StartsWith(Location)).Select(x => x.Plz + " " + x.Location).ToArray();

    }

    private async Task Init()
    {
        _entries = (await _provider()).ToArray();
        _plzLocationStrings = _entries.Select(x => x.Plz + " " + x.Location).ToArray();
        _provider = null;
    }
}



/// <summary>
/// Each call logs and swallows exceptions from the message service, so callers never see a failure.
/// </summary>
public class SelectionService : ISelectionService
{
    private readonly IMainAppMessageService _messageService;
    private readonly ILogger<SelectionService> _logger;

    public event EventHandler<int[]> OnSeniorIdsChanged;
    public event EventHandler<int[]> OnAddressesChanged;

    public SelectionService(IMainAppMessageService messageService, ILogger<SelectionService> logger)
    {
        _messageService = messageService ?? throw new ArgumentNullException(nameof(messageService));
        _messageService.OnMessageReceived += MessageServiceOnOnMessageReceived;
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));

    }

    /// <summary>
    /// Only the two selection-change message types are forwarded, each to its own event; any other
    /// message is ignored.
    /// </summary>
    private void MessageServiceOnOnMessageReceived(object sender, object obj)
    {
        if (obj is SelectedAddrChangedMsg selAddChange)
        {
            OnAddressesChanged?.Invoke(this, selAddChange.AddressIds);
            return;
        }

        if (obj is SelectedSeniorChangedMsg selSeniChange)
        {
            OnSeniorIdsChanged?.Invoke(this, selSeniChange.SeniorIds);
            return;
        }
    }

    public async Task<int[]> GetSelectedSeniorIdsAsync()
    {
        var ver = new GetSelectedSeniorsMsg();
        try
        {
            // A null reply or any exception yields an empty array, so callers cannot tell an empty
            // selection from a failed query.
            var ids = await _messageService.SendMessageToMainWithReturnMsg<int[]>(ver);
            return ids ?? Array.Empty<int>();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"Error querying selected seniors: {ex.Message}");
            return Array.Empty<int>();
        }
    }

    public async Task<int[]> GetSelectedAddressIdsAsync()
    {
        var ver = new GetSelectedAddressesMsg();
        try
        {
            var ids = await _messageService.SendMessageToMainWithReturnMsg<int[]>(ver);
            return ids ?? Array.Empty<int>();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"Error querying selected addresses: {ex.Message}");
            return Array.Empty<int>();
        }
    }

    public async Task SetSelectedAddressIdsAsync(int[] ids)
    {
        // Uses one-way SendMessage rather than the request/reply call, so only delivery failures
        // are seen here.
        var ver = new SelectedAddrChangedMsg(ids);
        try
        {
            await _messageService.SendMessage(ver);
            return;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"{ex.Message}");
            return;
        }
    }

    public async Task ShowAddressSelection()
    {
        try
        {
            await _messageService.SendMessage(new ShowAddrSelectMsg(true));
            return;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"{ex.Message}");
            return;
        }
    }
    public async Task ChangeToAddress(int addressId)
    {
        try
        {
            await _messageService.SendMessage(new ChangeToAddressMsg(addressId));
            return;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"{ex.Message}");
            return;
        }
    }

    public async Task RemoveEntryFromSelection(SelectionType type, int id)
    {
        try
        {
            await _messageService.SendMessage(new RemoveEntryFromSelectionMsg(type, id));
            return;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"{ex.Message}");
            return;
        }
    }

}
