using System.Collections.Generic;

// The player's safes.
public class SafeController
{
    public List<Safe> safes = new List<Safe>();

    // Whether the safes' particle effects show (hidden during cutscenes).
    public bool particlesOn = true;

    public void SwitchAllSafeParticles(bool on)
    {
        particlesOn = on;
    }
}
