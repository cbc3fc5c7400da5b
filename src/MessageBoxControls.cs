/*
 * Collects the message box root, label, portrait, close button, and paging buttons with their
 * sprites for Unity to serialize.
 */
using UnityEngine;

[System.Serializable]
public class MessageBoxControls 
{
    public 	GameObject 		root;
    public 	tk2dTextMesh 	messageLabel;
    public 	tk2dSprite 		portraitSprite;
    public 	tk2dUIItem 		closeButton;

    public 	tk2dUIItem 		nextButton;
    public 	tk2dUIItem 		prevButton;

    public tk2dSprite nextSprite;
    public tk2dSprite prevSprite;

    public 	string 			nextButtonOnSpriteName;
    public 	string 			nextButtonOffSpriteName;
    public 	string 			prevButtonOnSpriteName;
    public 	string 			prevButtonOffSpriteName;

    /// <summary>
    /// The sprite names above are serialized but these matching IDs are not, so each holds zero
    /// after loading until it is assigned.
    /// </summary>
    [System.NonSerialized]
    public 	int 			nextButtonOnSpriteId;
    [System.NonSerialized]
    public 	int 			nextButtonOffSpriteId;
    [System.NonSerialized]
    public 	int 			prevButtonOnSpriteId;
    [System.NonSerialized]
    public 	int 			prevButtonOffSpriteId;
}
