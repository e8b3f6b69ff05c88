/*
 * Shows the senior's data sheet as HTML inside an iframe. The HTML comes from
 * basEinschaetzung.tdDatenblatt for the senior ID and the form list held in the shared state
 * container. It loads on initialization and again when the container reports a change to SeniorId
 * or Formulare. LoadData remembers the last senior and forms it requested, so it can skip repeat
 * requests and drop results that a newer request has overtaken.
 */
using System.ComponentModel;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

using Ixletor.Db;
using Ixletor.Db.XmlQueries;
using Ixletor.App.Features.Shared;
using Ixletor.App.Legacy;
using Ixletor.Reporting;
using Ixletor.Reporting.Queries;

using static Ixletor.Db.XmlQueries.FormularDatenblatt;

namespace Ixletor.App.Features.SfrmSeniorVerwaltungDatenblatt;

public class SfrmSeniorVerwaltungDatenblatt : StateFullComponentBase
{
  private (string path, string konnektor)[] _formulare = [];
  private int _seniorId = 0;

  [Inject]
  private basEinschaetzung basEinschaetzung { get; set; } = default!;

  private string html { get; set; } = default!;

  protected override async Task OnInitializedAsync()
  {   await LoadData();
    await base.OnInitializedAsync();
  }

  protected override void stateContainerPropertyChanged(object? sender, PropertyChangedEventArgs e)
  {

    if (e.PropertyName == "SeniorId")
    {
      LoadData();
    }
    else if (e.PropertyName == "Formulare")
    {
      LoadData();

    }

    base.stateContainerPropertyChanged(sender, e);
  }

  private async Task LoadData()
  {
    // When both the senior and the form sequence equal what was last requested, no new load
    // starts.
    if (stateContainer.SeniorId == _seniorId && stateContainer.Formulare.SequenceEqual(_formulare))
    {
      return;
    }
    var seniorId = stateContainer.SeniorId;
    var formulare = stateContainer.Formulare;
    // The request is recorded before the await, so any call that starts meanwhile compares against
    // these new values.
    _seniorId = seniorId;
    _formulare = formulare;
    // Arguments 1 and 1 select the Pflege data sheet and the tdXSLFormular.xsl stylesheet.
    var result = await basEinschaetzung.tdDatenblatt(seniorId, 1, 1, DateTime.Now);
    // A call that started later has replaced the remembered senior or forms, so this older result
    // is thrown away.
    if (seniorId != _seniorId || !ReferenceEquals(formulare, _formulare))
    {
      return;
    }
    html = result;
    await InvokeAsync(() =>
    {
      StateHasChanged();
    });
  }

  protected override void BuildRenderTree(RenderTreeBuilder __builder)
  {
    {
      __builder.OpenElement(0, "iframe");
      __builder.AddAttribute(1, "class", "h-full w-full");
      // The HTML goes into srcdoc, so the data sheet's own styles stay inside the frame.
      __builder.AddAttribute(2, "srcdoc", html);
      __builder.CloseElement();

    }
  }
}
