/// <summary>
/// Empty class with no fields or methods, holding no configuration values.
/// </summary>
public class BeALegendConfig
{
}
