// Stand-in for the RRAS web API server and its sign-in service: it serves the client, signs users
// in (OpenID Connect code flow) and answers the API from a JSON data file held in memory.
using System.Security.Cryptography;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.IdentityModel.Tokens;
using RRAS.Web.Server;

var builder = WebApplication.CreateBuilder(args);

// Tokens are signed with a key made at start, so only this process can have issued them.
var signingKey = new RsaSecurityKey(RSA.Create(2048)) { KeyId = "stand-in" };
builder.Services.AddSingleton(signingKey);
builder.Services.AddSingleton(DataStore.Load(
    Path.Combine(builder.Environment.ContentRootPath, builder.Configuration["DataFile"] ?? "data.json")));
builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer(options =>
{
    options.MapInboundClaims = false;
    options.TokenValidationParameters = new TokenValidationParameters
    {
        IssuerSigningKey = signingKey,
        ValidateIssuer = false,
        ValidateAudience = false,
        NameClaimType = "name",
        RoleClaimType = "role"
    };
});
builder.Services.AddAuthorization(options =>
    options.AddPolicy("Admin", policy => policy.RequireRole("User.Admin")));

var app = builder.Build();
app.UseBlazorFrameworkFiles();
app.UseStaticFiles();
app.UseAuthentication();
app.UseAuthorization();
SignInEndpoints.Map(app);
ApiEndpoints.Map(app);
app.MapFallbackToFile("index.html");
app.Run();
