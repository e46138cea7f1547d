// Stand-in for the cross-promotion carousel, served from its maker's servers: there are no promotions here.
using System;
using UnityEngine;

public class CarouselPromotionsViewController : MonoBehaviour
{
    public void ShowIfMustShowOnStart(Action<bool> shown, Action closed, float timeout)
    {
        shown(false);
    }
}
