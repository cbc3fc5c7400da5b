/// <summary>
/// Random letters and digits, e.g. the developer payload of an in-app purchase.
/// </summary>
public static class RandomString
{
    private const string Characters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
    private static readonly System.Random random = new System.Random();

    public static string Generate(int length)
    {
        char[] chars = new char[length];
        for (int i = 0; i < length; ++i)
        {
            chars[i] = Characters[random.Next(Characters.Length)];
        }
        return new string(chars);
    }
}
