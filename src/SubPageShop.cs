using UnityEngine;

// A page of the shop; a subclass raises BuyDialogOpened/Closed around its buy dialog
public class SubPageShop : FContainer
{
	public delegate void BuyDialogEventHandler(SubPageShopTypes pageType);
	public event BuyDialogEventHandler BuyDialogOpened;
	public event BuyDialogEventHandler BuyDialogClosed;

	private const float HEIGHT = 200;

	protected SubPageShopTypes _type;
	protected Dialog _dialog;
	protected FSliceSprite _background;

	public SubPageShop(int width)
	{
		_background = new FSliceSprite("Shop_Background", width, HEIGHT, 16, 16, 16, 16);
		AddChild(_background);
	}

	public SubPageShopTypes pageType()
	{
		return _type;
	}

	// Closes the open buy dialog as cancelled (Escape); the subclass's handler runs when it has closed
	public void CloseBuyDialog()
	{
		if (_dialog != null) _dialog.Close();
	}

	protected void DoBuyDialogOpened()
	{
		if (BuyDialogOpened != null) BuyDialogOpened(_type);
	}

	protected void DoBuyDialogClosed()
	{
		if (BuyDialogClosed != null) BuyDialogClosed(_type);
	}

	public virtual void Update(float time)
	{
	}

	public virtual void Destroy()
	{
	}

	public float height
	{
		get { return _background.height; }
	}
}
