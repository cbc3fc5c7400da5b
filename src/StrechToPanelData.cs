/*
 * Sizes the sprite on this object once, at Start, to a panel's rect minus a margin on each chosen
 * axis. An axis left unstretched keeps the sprite's source pixel size. Example: a panel 400 wide
 * with deltaX 20 gives a width of 380.
 */
using UnityEngine;

public class StrechToPanelData : MonoBehaviour
{
    public UIPanelData panel;
    public bool stretchX;
    public float deltaX;
    public bool stretchY;
    public float deltaY;

    protected tk2dSprite sprite;
    protected float panelWidth;
    protected float panelHeight;    

    private void Awake()
    {
        sprite = GetComponent<tk2dSprite>();
        
    }

    private void Start()
    {
        Rect r = panel.GetRect();
        panelWidth = r.width;
        panelHeight = r.height;

        Vector2 vSize = sprite.GetSourcePixelSize();
        float sizeX = vSize.x;
        float sizeY = vSize.y;
        if (stretchX) {            
            sizeX = panelWidth-deltaX;
        }
        if (stretchY) {            
            sizeY = panelHeight-deltaY;
        }

        sprite.SetSize(new Vector2(sizeX, sizeY));

    }
     
    private void Update()
    {

    }
}
