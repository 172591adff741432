/*
 * Starts the WebAssembly client: mounts App and HeadOutlet, and registers the two API clients on
 * the host's base address plus a scoped SystemState. It also sets up OpenID Connect sign-in from
 * the Local configuration section, with roles taken from the role claim and an Administrator
 * policy.
 */
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using RRAS.Web.Client;
using RRAS.Web.Client.Services;
using RRAS.Web.Client.Services.States;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");

var baseAddress = new Uri(builder.HostEnvironment.BaseAddress);
// RRASClient's requests carry the signed-in user's access token; RRASPublicClient's carry none.
builder.Services.AddScoped(sp =>
{
    var handler = sp.GetRequiredService<BaseAddressAuthorizationMessageHandler>();
    // Used outside IHttpClientFactory, the delegating handler needs an inner handler, or the first
    // request throws.
    handler.InnerHandler = new HttpClientHandler();
    return new RRASClient(new HttpClient(handler) { BaseAddress = baseAddress });
});
builder.Services.AddScoped(sp => new RRASPublicClient(new HttpClient { BaseAddress = baseAddress }));
builder.Services.AddScoped<SystemState>();

builder.Services.AddOidcAuthentication(options =>
{
    builder.Configuration.Bind("Local", options.ProviderOptions);
    options.UserOptions.RoleClaim = "role";
});
builder.Services.AddAuthorizationCore(options =>
    options.AddPolicy("Administrator", policy => policy.RequireRole("User.Admin")));

await builder.Build().RunAsync();
