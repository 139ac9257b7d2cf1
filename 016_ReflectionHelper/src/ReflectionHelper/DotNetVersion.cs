namespace ReflectionHelper
{
    public enum DotNetVersion
    {
        UnknownFramework,
        Framework30, //NET30
        Framework40, //Net40
        Core30, //Net Core 3.0
        NET50,
        NET60,
    }
}
