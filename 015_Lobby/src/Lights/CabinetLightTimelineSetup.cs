/// <summary>
/// A light timeline of the legacy Bradatec board; nothing calls GetSetup, so it holds nothing.
/// </summary>
public class CabinetLightTimelineSetup
{
}
