using System;
using System.Security.Cryptography;
using System.Text;
using SolneDor.VersatileApplicationBase.AxisBodyCamConnector.Adapter;
using SolneDor.VersatileApplicationBase.AxisBodyCamConnector.AxisException;

namespace SolneDor.VersatileApplicationBase.AxisBodyCamConnector.Handler;

/// <summary>
/// Hands out the tokens of the auth route and checks them on the other routes: a token is its expiry time signed with
/// the secret (HMAC-SHA256), so only this instance's tokens pass, and only until they expire.
/// </summary>
public class TokenHandler
{
    private static readonly TimeSpan Lifetime = TimeSpan.FromHours(1);
    private readonly byte[] _secret;

    public TokenHandler(byte[] secret)
    {
        _secret = secret;
    }

    public string CreateToken()
    {
        var expiry = (DateTime.UtcNow + Lifetime).Ticks.ToString();
        return expiry + "." + Sign(expiry);
    }

    /// <summary>Throws <see cref="AxisUnauthorizedException"/> unless the request carries a valid token.</summary>
    public void ValidateToken(IHttpRequest request)
    {
        var token = request.Headers[AuthRequestHandler.TOKEN_TAG];
        var parts = token?.Split('.');
        if (parts == null || parts.Length != 2 || parts[1] != Sign(parts[0]))
        {
            throw new AxisUnauthorizedException("Invalid token");
        }

        if (!long.TryParse(parts[0], out var ticks) || ticks < DateTime.UtcNow.Ticks)
        {
            throw new AxisUnauthorizedException("Token expired");
        }
    }

    private string Sign(string value)
    {
        using (var hmac = new HMACSHA256(_secret))
        {
            return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(value)));
        }
    }
}
