/*
 * Lets a user pick a server and a database from the connection strings that
 * ConnectionstringsProvider.ForLogin returns, then hands the choice to a server-side "Login" URL
 * with a full page load. On initialization it looks for an "?error" marker in the current URL,
 * collects the distinct server names and fills the database list for the first server. With
 * exactly one connection string and no error marker it logs in straight away. Changing the server
 * select rebuilds the database list through UpdateDatabaseEntries and UpdateDbEntries, while the
 * database select binds directly to SelectedDb. An error overlay stays visible until AcceptError
 * clears it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Ixletor.App.Services;

namespace Ixletor.App.Features.Home;

public class Login : ComponentBase
{
    /// <summary>
    /// Distinct server names in first-seen order; the server options and the index lookup in
    /// UpdateDatabaseEntries both depend on this order.
    /// </summary>
    private List<string> _servers = new();
    /// <summary>
    /// Databases of the currently selected server, cleared and refilled in place by
    /// UpdateDbEntries.
    /// </summary>
    private List<string> _dbs = new();
    /// <summary>
    /// Set only from the URL error marker; it shows the overlay and suppresses the automatic login.
    /// </summary>
    private bool error = false;

    /// <summary>
    /// When supplied, its XsrfToken is copied into the injected TokenProvider during
    /// initialization.
    /// </summary>
    [Parameter] public InitialApplicationState? InitialState { get; set; }

    [Inject] private TokenProvider TokenProvider { get; set; }  = null!;
    [Inject] private ConnectionstringsProvider ConnectionstringsProvider { get; set; } = null!;
    [Inject] private NavigationManager NavigationManager { get; set; } = null!;   

    public string? SelectedServer { get; set; }
    public string? SelectedDb { get; set; }

    
    /// <summary>
    /// Blazor calls the synchronous OnInitialized before this method, so the token is stored after
    /// the server list has been built.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        if (this.InitialState is not null)
        {
            this.TokenProvider.XsrfToken = this.InitialState.XsrfToken;
        }

        await base.OnInitializedAsync();
    }

    

    protected override void OnInitialized()
    {
        if (this.NavigationManager.Uri.Equals($"{this.NavigationManager.BaseUri}?error"))
        {
            this.error = true;
        }

        // Parsing takes the text after the first '=' of the first and second ';'-separated parts,
        // so "Server=S1;Database=D1" yields server S1 and database D1.
        var conns = this.ConnectionstringsProvider.ForLogin();

        // A single configured connection skips the selection entirely, unless the error marker is
        // present.
        if (conns.Length == 1 && !this.error)
        {
            this.SelectedServer = conns[0]
                .Split(";")[0]
                .Split("=")[1];

            this.SelectedDb = conns[0]
                .Split(";")[1]
                .Split("=")[1];

            this.LoginRequest();
        }

        // A linear scan drops duplicates, so servers A, B, A produce the list [A, B].
        foreach (var connectionstring in conns)
        {
            var server = connectionstring.Split(";")[0].Split("=")[1];

            var found = false;

            foreach (var existingServer in this._servers)
            {
                if (existingServer.Equals(server))
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                this._servers.Add(server);
            }
        }

        // FirstOrDefault gives null when no connection strings exist.
        this.SelectedServer = this._servers.FirstOrDefault();

        // Index 0 matches SelectedServer, so the database select starts with the first server's
        // databases.
        this.UpdateDbEntries(0);
    }

    /// <summary>
    /// Reads ForLogin again instead of caching, keeps the provider's order and selects the first
    /// database, or null if the server has none. Example: entries S1/D1, S2/D2 and S1/D3 with index
    /// 0 give _dbs [D1, D3] and SelectedDb D1.
    /// </summary>
    private void UpdateDbEntries(int index)
    {
        var selectedServer = this._servers[index];

        this._dbs.Clear();

        foreach (var connectionstring in this.ConnectionstringsProvider.ForLogin())
        {
            if (connectionstring.Split(";")[0].Split("=")[1].Equals(selectedServer))
            {
                this._dbs.Add(connectionstring.Split(";")[1].Split("=")[1]);
            }
        }

        this.SelectedDb = this._dbs.FirstOrDefault();        
    }

    /// <summary>
    /// Change handler of the server select. The option value is looked up in _servers to find its
    /// index, and a value that matches nothing falls back to index 0.
    /// </summary>
    private void UpdateDatabaseEntries(ChangeEventArgs e)
    {
        this.SelectedServer = e.Value.ToString();

        var index = 0;

        for(var i = 0; i < this._servers.Count; i++)
        {
            if(this._servers[i].Equals(this.SelectedServer))
            {
                index = i;
                break;
            }
        }

        this.UpdateDbEntries(index);              
    }

    /// <summary>
    /// Clearing the flag hides the overlay. Navigating to BaseUri without forceLoad removes
    /// "?error" from the address, so a later initialization from that address leaves the flag
    /// unset.
    /// </summary>
    private void AcceptError()
    {
        this.error = false;
        this.NavigationManager.NavigateTo(this.NavigationManager.BaseUri, false, false);
    }

    /// <summary>
    /// Null selections become empty parameters. Example: database "Main DB" and server "S1" give
    /// "Login?db=Main%20DB&amp;server=S1", resolved against BaseUri. forceLoad true makes the
    /// browser send a full request instead of routing inside the Blazor app.
    /// </summary>
    private void LoginRequest()
    {
        var urlString = $"Login?db={Uri.EscapeDataString(this.SelectedDb ?? string.Empty)}&server={Uri.EscapeDataString(this.SelectedServer ?? string.Empty)}";

        this.NavigationManager.NavigateTo(urlString, true);
    }

    /// <summary>
    /// Sequence numbers are fixed per source position, so options inside each loop reuse the same
    /// numbers on every iteration, as Blazor's diffing expects.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "bg-gray-200 fixed inset-0");
        __builder.OpenElement(2, "div");
        __builder.AddAttribute(3, "class", "m-20 p-10 max-w-sm mx-auto bg-white rounded-lg shadow-sm ");
        __builder.AddMarkupContent(4, "<h1 class=\"text-4xl text-gray-600 mb-8\">ixletor</h1>\n        ");
        __builder.OpenElement(5, "div");
        __builder.AddAttribute(6, "class", "mt-4 grid grid-clos-2 gap-0.5 md:grid-clos-2 lg:mt-8");
        __builder.AddMarkupContent(7, "<div class=\"col-span-1 flex justify-center\">\n                Server:\n            </div>\n            ");
        __builder.OpenElement(8, "div");
        __builder.AddAttribute(9, "class", "col-span-1 flex justify-left");
        __builder.OpenElement(10, "select");
        __builder.AddAttribute(11, "id", "ServerSelect");
        __builder.AddAttribute(12, "value", this.SelectedServer);
        // The server select is one-way: value shows SelectedServer, and changes go through
        // UpdateDatabaseEntries so the database list follows.
        __builder.AddAttribute(13, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, this.UpdateDatabaseEntries));
        __builder.AddAttribute(14, "class", "mt-1 block w-full pl-3 pr-10 py-2 text-base border-gray-300 focus:outline-hidden focus:ring-indigo-500 focus:border-indigo-500 sm:text-sm rounded-md");
        foreach (var server in this._servers)
        {
            __builder.OpenElement(15, "option");
            __builder.AddAttribute(16, "value", server);
            __builder.AddContent(17, server);
            __builder.CloseElement();
        }
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(18, "\n            ");
        __builder.AddMarkupContent(19, "<div class=\"col-span-1 flex justify-center\">\n                Datenbank:\n            </div>\n            ");
        __builder.OpenElement(20, "div");
        __builder.AddAttribute(21, "class", "col-span-1 flex justify-center");
        __builder.OpenElement(22, "select");
        __builder.AddAttribute(23, "id", "DatabaseSelect");
        __builder.AddAttribute(24, "class", "mt-1 block w-full pl-3 pr-10 py-2 text-base border-gray-300 focus:outline-hidden focus:ring-indigo-500 focus:border-indigo-500 sm:text-sm rounded-md");
        __builder.AddAttribute(25, "value", BindConverter.FormatValue(this.SelectedDb));
        // Two-way binding: the binder writes the chosen option into SelectedDb, and
        // SetUpdatesAttributeName marks "value" as the attribute this event updates.
        __builder.AddAttribute(26, "onchange", EventCallback.Factory.CreateBinder(this, value => this.SelectedDb = value, this.SelectedDb));
        __builder.SetUpdatesAttributeName("value");
        foreach (var db in this._dbs)
        {
            __builder.OpenElement(27, "option");
            __builder.AddAttribute(28, "value", db);
            __builder.AddContent(29, db);
            __builder.CloseElement();
        }
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(30, "\n        ");
        __builder.OpenElement(31, "div");
        __builder.AddAttribute(32, "class", "flex flex-col place-items-center");
        __builder.OpenElement(33, "button");
        // Sends the current server and database selection through LoginRequest.
        __builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.LoginRequest));
        __builder.AddAttribute(35, "class", "inline-flex items-center text-4xl px-6 py-3 border border-transparent text-base leading-6 font-medium rounded-md text-white bg-blue-600 hover:bg-blue-500 focus:outline-hidden focus:border-blue-700 focus:shadow-outline-blue active:bg-blue-700 transition ease-in-out duration-150 w-48 h-24 m-5");
        __builder.AddMarkupContent(36, "\n                Login\n            ");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        // The modal overlay is rendered only while error is true; its OK button calls AcceptError.
        if (this.error)
        {
            __builder.OpenElement(37, "div");
            __builder.AddMarkupContent(38, "<div class=\"fixed inset-0 bg-gray-500/75 transition-opacity\"></div>\n\n            ");
            __builder.OpenElement(39, "div");
            __builder.AddAttribute(40, "class", "bg-white shadow-sm sm:rounded-lg");
            __builder.OpenElement(41, "div");
            __builder.AddAttribute(42, "class", "px-4 py-5 sm:p-6");
            __builder.OpenElement(43, "div");
            __builder.AddAttribute(44, "class", "sm:flex sm:items-start sm:justify-between");
            __builder.AddMarkupContent(45, "<div><h3 class=\"text-lg leading-6 font-medium text-gray-900\">\n                                Es ist ein Fehler bei der Anmeldung aufgetreten\n                            </h3>\n                            <div class=\"mt-2 max-w-xl text-sm text-gray-500\"><p></p></div></div>\n                        ");
            __builder.OpenElement(46, "div");
            __builder.AddAttribute(47, "class", "mt-5 sm:mt-0 sm:ml-6 sm:flex-shrink-0 sm:flex sm:items-center");
            __builder.OpenElement(48, "button");
            __builder.AddAttribute(49, "type", "button");
            __builder.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.AcceptError));
            __builder.AddAttribute(51, "class", "inline-flex items-center px-4 py-2 border border-transparent shadow-xs font-medium rounded-md text-white bg-indigo-600 hover:bg-indigo-700 focus:outline-hidden focus:ring-2 focus:ring-offset-2 focus:ring-indigo-500 sm:text-sm");
            __builder.AddMarkupContent(52, "\n                                OK\n                            ");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }
        __builder.CloseElement();
    }
}
