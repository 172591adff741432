// Stand-in for the sign-in service (OpenID Connect code flow with PKCE, as the client's
// authentication library expects): its authorize page lists the data file's active users to sign
// in as, and the tokens it issues are JWTs signed with the key made at start.
using System.Collections.Concurrent;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace RRAS.Web.Server
{
    public static class SignInEndpoints
    {
        private record Grant(StoredUser User, string ClientId, string Scope, string Nonce, string CodeChallenge);

        private static readonly ConcurrentDictionary<string, Grant> Codes = new();

        private static string Issuer(HttpRequest request) => $"{request.Scheme}://{request.Host}";

        public static void Map(WebApplication app)
        {
            app.MapGet("/.well-known/openid-configuration", (HttpRequest request) =>
            {
                var issuer = Issuer(request);
                return Results.Json(new Dictionary<string, object>
                {
                    ["issuer"] = issuer,
                    ["authorization_endpoint"] = issuer + "/connect/authorize",
                    ["token_endpoint"] = issuer + "/connect/token",
                    ["userinfo_endpoint"] = issuer + "/connect/userinfo",
                    ["end_session_endpoint"] = issuer + "/connect/endsession",
                    ["jwks_uri"] = issuer + "/connect/jwks",
                    ["response_types_supported"] = new[] { "code" },
                    ["subject_types_supported"] = new[] { "public" },
                    ["id_token_signing_alg_values_supported"] = new[] { "RS256" },
                    ["code_challenge_methods_supported"] = new[] { "S256" }
                });
            });

            app.MapGet("/connect/jwks", (RsaSecurityKey key) =>
            {
                var parameters = key.Rsa.ExportParameters(false);
                return Results.Json(new
                {
                    keys = new[]
                    {
                        new { kty = "RSA", use = "sig", alg = "RS256", kid = key.KeyId,
                              n = Base64UrlEncoder.Encode(parameters.Modulus), e = Base64UrlEncoder.Encode(parameters.Exponent) }
                    }
                });
            });

            // Without a user: the page to pick one. With an active user: back to the client with a code.
            app.MapGet("/connect/authorize", (HttpRequest request, DataStore store) =>
            {
                var query = request.Query;
                var chosen = store.Users.FirstOrDefault(u => u.Id == query["user"] && u.Status == "Active");
                // The stand-in keeps no sign-in session, so a silent request (prompt=none) is
                // answered as a real provider answers one without a session.
                if (chosen == null && query["prompt"] == "none")
                {
                    return Results.Redirect($"{query["redirect_uri"]}?error=login_required&state={Uri.EscapeDataString(query["state"].ToString())}");
                }
                if (chosen == null)
                {
                    var page = new StringBuilder("<!DOCTYPE html><html><head><title>RRAS sign-in</title></head><body><h3>Sign in as</h3><ul>");
                    foreach (var active in store.Users.Where(u => u.Status == "Active"))
                    {
                        var link = request.Path + QueryString.Create(query.Where(q => q.Key != "user")) + "&user=" + Uri.EscapeDataString(active.Id);
                        page.Append($"<li><a href=\"{HtmlEncoder.Default.Encode(link)}\">{HtmlEncoder.Default.Encode($"{active.FirstName} {active.LastName} ({active.Role})")}</a></li>");
                    }
                    return Results.Content(page.Append("</ul></body></html>").ToString(), "text/html");
                }
                var code = Guid.NewGuid().ToString("N");
                Codes[code] = new Grant(chosen, query["client_id"], query["scope"], query["nonce"], query["code_challenge"]);
                return Results.Redirect($"{query["redirect_uri"]}?code={code}&state={Uri.EscapeDataString(query["state"].ToString())}");
            });

            app.MapPost("/connect/token", async (HttpRequest request, RsaSecurityKey key) =>
            {
                var form = await request.ReadFormAsync();
                if (!Codes.TryRemove(form["code"].ToString(), out var grant))
                {
                    return Results.BadRequest(new { error = "invalid_grant" });
                }
                if (!string.IsNullOrEmpty(grant.CodeChallenge))
                {
                    var hash = Base64UrlEncoder.Encode(SHA256.HashData(Encoding.ASCII.GetBytes(form["code_verifier"].ToString())));
                    if (hash != grant.CodeChallenge)
                    {
                        return Results.BadRequest(new { error = "invalid_grant" });
                    }
                }
                var issuer = Issuer(request);
                var idClaims = UserClaims(grant.User);
                if (!string.IsNullOrEmpty(grant.Nonce))
                {
                    idClaims["nonce"] = grant.Nonce;
                }
                return Results.Json(new
                {
                    id_token = CreateToken(key, issuer, grant.ClientId, idClaims),
                    access_token = CreateToken(key, issuer, "rras-api", UserClaims(grant.User)),
                    token_type = "Bearer",
                    expires_in = 3600,
                    scope = grant.Scope
                });
            });

            app.MapGet("/connect/userinfo", (ClaimsPrincipal principal, DataStore store) =>
                Results.Json(UserClaims(store.Users.First(u => u.Id == principal.FindFirstValue("sub")))))
                .RequireAuthorization();

            app.MapGet("/connect/endsession", (HttpRequest request) =>
                Results.Redirect($"{request.Query["post_logout_redirect_uri"]}?state={Uri.EscapeDataString(request.Query["state"].ToString())}"));
        }

        private static Dictionary<string, object> UserClaims(StoredUser user)
        {
            return new Dictionary<string, object>
            {
                ["sub"] = user.Id,
                ["name"] = $"{user.FirstName} {user.LastName}",
                ["email"] = user.Email,
                ["role"] = user.Role
            };
        }

        private static string CreateToken(RsaSecurityKey key, string issuer, string audience, Dictionary<string, object> claims)
        {
            var now = DateTime.UtcNow;
            return new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
            {
                Issuer = issuer,
                Audience = audience,
                Claims = claims,
                IssuedAt = now,
                NotBefore = now,
                Expires = now.AddHours(1),
                SigningCredentials = new SigningCredentials(key, SecurityAlgorithms.RsaSha256)
            });
        }
    }
}
