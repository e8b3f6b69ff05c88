/*
 * Declares immutable message records for dialogs, navigation, address and senior selection, and
 * returned data, each comparing by value.
 */
using System;

namespace Ixletor.Shared.Messages
{
    /// <summary>
    /// Omitted arguments give null width and height, padding, no fullscreen and reload on close.
    /// </summary>
    public record ShowUrlDialogMsg(Guid DialogId, string DialogUrl, DialogResult ResultOptions, string? DialogWidth = null, string? DialogHeight = null, bool DialogNoPadding = false, bool DialogFullscreen = false, bool DialogReloadOnClose = true);
    public record DialogResultMsg(Guid DialogId, DialogResult Result);
    public record DialogCloseSelfMsg(DialogResult Result);
    

    public record NavToMsg(string Url);

    public record ShowAddrSelectMsg(bool Show);
    public record SelectedAddrChangedMsg(int[] AddressIds);

    public record SelectedSeniorChangedMsg(int[] SeniorIds);

    public record ReturnDataMsg(Guid Id, string Type, string JsonData);

    /// <summary>
    /// These have no fields, so all instances of each compare equal.
    /// </summary>
    public record GetSelectedSeniorsMsg();
    public record GetSelectedAddressesMsg();

}
