/*
 * Pairs a WWW request with the IHttp handler for its response.
 */
using UnityEngine;

public class WWWrapper
{
    public WWW Request;
    public IHttp Http;
}
