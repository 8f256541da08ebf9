/// <summary>
/// A light timeline of the legacy Bradatec board (issue 13).
/// </summary>
public class CabinetLightTimelineSetup
{
}
