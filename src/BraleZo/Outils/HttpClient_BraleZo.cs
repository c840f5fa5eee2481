using System.Net.Http;

namespace BraleZo.Outils
{
    /// <summary>
    /// Client HTTP des envois vers l'API BraleZo.
    /// </summary>
    public class HttpClient_BraleZo : HttpClient
    {
    }
}
