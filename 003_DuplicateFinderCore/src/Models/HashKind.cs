namespace DuplicateFinder.Core.Models;

/// <summary>Refines a by-size pile with the first bytes of each file to avoid most full reads.</summary>
public enum HashKind { Partial, Full }
