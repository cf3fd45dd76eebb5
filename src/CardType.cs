/// <summary>
/// The three kinds of card, parsed from the JSON "type" text by CardObject.
/// </summary>
public enum CardType
{
    Unit, Building, Spell
}
