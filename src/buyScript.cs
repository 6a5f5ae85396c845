using UnityEngine;
using UnityEngine.Advertisements;
#if UNITY_IPHONE
using UnityEngine.SocialPlatforms.GameCenter;
#endif
public class buyScript : MonoBehaviour {

    void Start()
    {
    }
    
	// Update is called once per frame
	void Update () {
	       
	}

    public void OnPauseBuy()
    {

        Purchaser.instance.BuyConsumable(Purchaser.kProductIDConsumable_coin100);
        
    }

    public void OnBackBuy()
    {
        Purchaser.instance.BuyConsumable(Purchaser.kProductIDConsumable_coin500);
    }

    public void OnBombBuy()
    {
        Purchaser.instance.BuyConsumable(Purchaser.kProductIDConsumable_coin300);
    }

    public void OnMagBuy()
    {
        Purchaser.instance.BuyConsumable(Purchaser.kProductIDConsumable_coin200);
    }

    public void NoAddClick()
    {
        Purchaser.instance.BuyNonConsumable(Purchaser.kProductIDNonConsumable_noadd);
       
    }
}
