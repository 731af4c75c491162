/// <summary>
/// Names three keyboard layout choices: Qwerty, Azerty or Custom.
/// </summary>
public enum KeySets 
{
    Qwerty,
    Azerty,
    Custom
}
