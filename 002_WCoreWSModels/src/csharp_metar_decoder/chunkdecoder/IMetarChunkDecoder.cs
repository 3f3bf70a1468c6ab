/*
 * Contract for one METAR chunk decoder: a regex to match and a parser returning named values.
 */
namespace csharp_metar_decoder.chunkdecoder;

public interface IMetarChunkDecoder
{
    public string GetRegex();
    public Dictionary<string, object> Parse(string remainingMetar, bool withCavok = false);
}
