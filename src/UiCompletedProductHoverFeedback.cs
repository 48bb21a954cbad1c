/*
 * Shows a grid of finished-product buttons that follows a source transform on screen. Tracking is
 * switched on in Init. AddProduct creates a button and re-parents it under the grid. RemoveProduct
 * only re-measures the grid. UpdateScrollRect resizes the scroll area one row at a time whenever
 * the child count changes. A click on any button runs OnCollect and then the XP and product
 * callbacks, each with the source transform. Init must therefore run before any product is
 * clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using Model;

public class UiCompletedProductHoverFeedback : UiFeedbackBase
{
	public RectTransform scrollRect;
	public GridLayoutGroup content;
	public GameObject finishedProduct;

	/// <summary>
	/// Number of visible grid rows; it never drops below 1 in the first branch of ResizeScrollView.
	/// </summary>
	int rowCount = 1;
	int lastChildCount;

	Transform source;
	System.Action OnCollect;
    System.Action<eProductType, int, Transform> collectXp;
    System.Action<eProductType, int, Transform> collectProduct;

	public void Init(Transform _source, System.Action _OnCollect, System.Action<eProductType,int, Transform> _collectXp, System.Action<eProductType, int, Transform> _collectProduct)
	{
		InitBase(null, _source);
		this.source = _source;
		isTrackingOn = true;
		this.OnCollect = _OnCollect;
        collectXp = _collectXp;
        collectProduct = _collectProduct;
    }

    private void ResizeScrollView(bool shouldIncrease)
    {
        // With at most constraintCount children, the area is one row wide enough for exactly those
        // children: 2 children of 100-wide cells give width 200.
        if (this.content.gameObject.transform.childCount < (content.constraintCount+1))
        {
            if(rowCount > 1)
                rowCount--;
            scrollRect.sizeDelta = new Vector2(content.cellSize.x * this.content.gameObject.transform.childCount, content.cellSize.y * rowCount);
        }
        if (shouldIncrease)
        {
            // A new row starts when the count passes a multiple of the column count: with 3
            // columns, reaching 4 children gives rowCount 2 and a full 3-cell width.
            if (this.content.gameObject.transform.childCount > content.constraintCount && (this.content.gameObject.transform.childCount % content.constraintCount) == 1)
            {
                rowCount++;
                scrollRect.sizeDelta = new Vector2(content.cellSize.x * content.constraintCount, content.cellSize.y * rowCount);
            }
        }
        else
        {
            // Going from 7 to 6 children with 3 columns empties the last row, so rowCount drops
            // from 3 to 2.
            if (this.content.gameObject.transform.childCount > content.constraintCount && (this.content.gameObject.transform.childCount % content.constraintCount) == 0)
            {
                rowCount--;
                scrollRect.sizeDelta = new Vector2(content.cellSize.x * content.constraintCount, content.cellSize.y * rowCount);
            }
        }
    }

    private void UpdateScrollRect()
    {
        // Only a change in child count triggers a resize, and each call moves by at most one row,
        // whatever the size of the jump.
        if (this.lastChildCount < this.content.gameObject.transform.childCount)
        {
            this.lastChildCount = this.content.gameObject.transform.childCount;
            ResizeScrollView(true);
        }

        if (this.lastChildCount > this.content.gameObject.transform.childCount)
        {
            this.lastChildCount = this.content.gameObject.transform.childCount;
            
            ResizeScrollView(false);
        }
    }

	public void AddProduct(FVProductData productData, int index)
	{
		var obj = Instantiate(this.finishedProduct);
		obj.GetComponent<UiFinishedProductButton>().Init(productData, index, OnProductClick);
		obj.transform.SetParent(this.content.transform, false);
        UpdateScrollRect();
    }

    public void RemoveProduct()
    {
        UpdateScrollRect();
    }

    /// <summary>
    /// OnCollect runs first; then the same source transform is passed to both the XP and product
    /// callbacks.
    /// </summary>
    public void OnProductClick(eProductType productType, int xp, int productCount)
    {
        OnCollect();

        collectXp(productType, xp, source);
        collectProduct(productType, productCount, source);
    }
}
