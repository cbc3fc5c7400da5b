// Stand-in for 2D Toolkit's tk2dSprite: no drawing; all state lives in tk2dBaseSprite.
public class tk2dSprite : tk2dBaseSprite
{
}
