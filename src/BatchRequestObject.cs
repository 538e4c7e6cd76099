/*
 * Holds one serializable batch request entry: an HTTP method and a relative URL.
 */
using System;
using Prime31;
using UnityEngine;

[Serializable]
public class BatchRequestObject
{
    public HTTPMethod method;
    public string relative_url;

    public BatchRequestObject(HTTPMethod m, string url)
    {
        this.method = m;
        this.relative_url = url;
    }
}
