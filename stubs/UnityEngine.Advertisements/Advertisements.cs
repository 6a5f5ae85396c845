// Stand-in for Unity's ad service: buyScript only imports its namespace.
namespace UnityEngine.Advertisements;

public static class Advertisement { }
