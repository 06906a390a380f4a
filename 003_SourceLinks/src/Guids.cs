/*
 * Holds fixed GUID strings for the provider, editor and options, and parses the first two into
 * Guid values once, when the type is first used.
 */
using System;

static class Guids
{    
    public const string ProviderGuidText = "f55d717e-1c4e-4083-8c9d-23cfed224720";
    public const string EditorGuidText = "6a9950fa-8067-40bf-948a-e29224bfdb84";
    public const string OptionsGuidText = "96a43e9f-09fd-49b9-a0c3-a7b688be7e01";

    public static readonly Guid ProviderGuid = new Guid(ProviderGuidText);
    public static readonly Guid EditorGuid = new Guid(EditorGuidText);
}
