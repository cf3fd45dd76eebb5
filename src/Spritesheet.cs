using UnityEngine;

// A sheet of named sprites. No art ships: each sprite is a blank one with its name.
public class Spritesheet
{
    public enum Name { UI }

    public Name name;

    public Spritesheet(Name name)
    {
        this.name = name;
    }

    public Sprite GetSprite(string spriteName)
    {
        Sprite sprite = new Sprite();
        sprite.name = spriteName;
        return sprite;
    }
}
