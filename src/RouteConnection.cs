/*
 * A serializable pair of node indices; MapRoutePlanner links route edge i between the nodes named
 * by entry i.
 */
using System;

[Serializable]
public class RouteConnection
{
    public int NodeIndex1;
    public int NodeIndex2;
}
