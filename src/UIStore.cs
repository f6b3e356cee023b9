using UnityEngine;

/// <summary>
/// UIStore is a controller window, it handles input/output but doesn't care about the actual creating of its member objects. That is handled by the other UI...
/// </summary>
public class UIStore : MonoBehaviour {
	public UIStoreProducts products;
	public UIIAPDetails productDetails;
	
	public bool showProducts=true;
	
	/// <summary>
	/// Shows exactly one of the product list and the details panel, chosen by showProducts before
	/// enabling.
	/// </summary>
	public void OnEnable()
	{				
		if(showProducts)
		{					
			products.gameObject.SetActive(true);			
			productDetails.gameObject.SetActive(false);
		}
		else
		{
			products.gameObject.SetActive(false);
			productDetails.gameObject.SetActive(true);
		}
	}
	
	
	
	public void OnDisable()
	{
		//reset to products state since it gets called by the back button.
		showProducts = true;
	}
}
