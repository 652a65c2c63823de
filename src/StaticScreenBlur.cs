using System;
using System.Collections;
using UnityEngine;

public class StaticScreenBlur : MonoBehaviour 
{
	private GameObject blurObj;
	private GUITexture blurTexture;
	private float alpha;

	/// <summary>
	/// Resamples source to the target size by bilinear lookup; each increment reduces to 1/target,
	/// e.g. 1/256 of UV per pixel for width 256.
	/// </summary>
	private Texture2D ScaleTexture(Texture2D source,int targetWidth,int targetHeight) 
	{
		Texture2D result = new Texture2D(targetWidth,targetHeight,source.format,false);
		result.wrapMode = TextureWrapMode.Clamp;
		source.wrapMode = TextureWrapMode.Clamp;
		result.filterMode = FilterMode.Bilinear;
		source.filterMode = FilterMode.Bilinear;
		Color[] rpixels = result.GetPixels(0);
		float incX = (1.0f / source.width)*((float)source.width/targetWidth);
		float incY = (1.0f / source.height) * ((float)source.height / targetHeight);
		for(int px = 0; px < rpixels.Length; px++)
		{
			// Index px maps to column px % targetWidth and row px / targetWidth.
			rpixels[px] = source.GetPixelBilinear(incX*((float)px%targetWidth),
			                                       incY*((Mathf.Floor(px/targetWidth))));
		}
		result.SetPixels( rpixels,0 );
		result.Apply();
		return result;
	}

	/// <summary>
	/// Separable box blur: rows first into output, then columns added to that row result.
	/// </summary>
	private Texture2D Blur(Texture2D texture, int size) {
		Texture2D output = new Texture2D(texture.width, texture.height, texture.format, false);
		output.wrapMode = texture.wrapMode;
		int halfSize = size/2;

		for (int y = 0; y < texture.height; y++) {
			Color[] row = texture.GetPixels(0, y, texture.width, 1);
			Color[] blurred = new Color[row.Length];
			for (int i=0; i < row.Length; i++) {
				float red = 0f;
				float green = 0f;
				float blue = 0f;
				int fromX = i - halfSize; // left boundary
				int toX = i + halfSize; // right boundary
				if (fromX < 0) fromX = 0; // clamp into array bounds
				if (toX > row.Length - 1) toX = row.Length - 1; // clamp into array bounds
				// The window covers fromX up to but not including toX; with size 1 length is zero
				// and the divide gives NaN.
				int length = toX - fromX;
				for (int e = fromX; e < toX; e++) {
					red += row[e].r; // sum up color
					green += row[e].g;
					blue += row[e].b;
				}
				// Halving each pass lets the two passes add up to roughly one full average.
				blurred[i] = new Color(red / length/2, green / length/2, blue / length/2);
			}
			output.SetPixels(0, y, texture.width, 1, blurred);
		}
		
		for (int x = 0; x < texture.width; x++) {
			Color[] line = output.GetPixels(x, 0, 1, texture.height); // get pixels from output with horizontal blur
			Color[] linenew = texture.GetPixels(x, 0, 1, texture.height);
			Color[] blurred = new Color[linenew.Length];
			for (int i=0; i < linenew.Length; i++) {
				float red = 0f;
				float green = 0f;
				float blue = 0f;
				int fromY = i - halfSize;
				int toY = i + halfSize;
				if (fromY < 0) fromY = 0;
				if (toY > linenew.Length - 1) toY = linenew.Length - 1;
				int length = toY - fromY;
				for (int e = fromY; e < toY; e++) {
					red += linenew[e].r;
					green += linenew[e].g;
					blue += linenew[e].b;
				}
				blurred[i] += line[i]+ new Color(red / length /2, green / length/2, blue / length /2);
			}
			output.SetPixels(x, 0, 1, texture.height, blurred);
		}
		
		output.Apply(false);
		return output;
	}

	/// <summary>
	/// Every weight is 1, so ApplyFilter's divisor turns the result into a plain average.
	/// </summary>
	private float[,] BoxKernal(int size) {
		float[,] filter = new float[size,size];
		for (int x = 0; x < size; x++)
			for (int y = 0; y < size; y++)
				filter[x,y] = 1;
		return filter;
	}
	
	/// <summary>
	/// Gaussian weights chosen so the value falls to p at halfsize from the centre.
	/// </summary>
	private float[,] GausKernal(int size) {
		float[,] filter = new float[size,size];
		double p=0.01;
		int halfsize = size/2;
		// Solves exp(-halfsize^2 / delta) = p for delta, e.g. size 5 gives -8 / ln 0.01, about
		// 1.74.
		double delta = (-2*halfsize*halfsize)/Math.Log(p,Math.E);
		double sum=0;
		for (int y =0; y<filter.GetUpperBound(1); y++) {
			for (int x =0; x<filter.GetUpperBound(0);x++) {
				double ropart = Math.Sqrt((x-halfsize)*(x-halfsize)+(y-halfsize)*(y-halfsize));
				double zepart = Math.Exp(-ropart*ropart/delta);
				filter[x,y] = (float)zepart;
				sum+=zepart;
			}
		}
		/***********
        * Normalize the filters matrix
        */
		for (int y =0; y<filter.GetUpperBound(1); y++) {
			for (int x =0; x<filter.GetUpperBound(0);x++) {
				filter[x,y] /= (float)sum;
			}
		}
		return filter;   
	}
	
	/// <summary>
	/// Reads the screen, takes mip level 2, which is a quarter size per side, box-blurs it and
	/// shows it as a full-screen GUITexture.
	/// </summary>
	private void BlurScreen()
	{
		int width = Screen.width;
		int height = Screen.height;

		Texture2D screenTex = new Texture2D(width, height, TextureFormat.RGB24, true);
		GlobalDebug.Log( Camera.mainCamera.pixelRect );
		screenTex.ReadPixels( Camera.mainCamera.pixelRect, 0, 0, true );
		Texture2D outputTex = new Texture2D(screenTex.width/4, screenTex.height/4, screenTex.format, true);
		// Mip 2 of a W by H texture is W/4 by H/4, which matches outputTex.
		outputTex.SetPixels( screenTex.GetPixels( 2 ) );
		outputTex = ApplyFilter ( outputTex, BoxKernal(5) );
		outputTex.Apply(true);
		GlobalDebug.Log( "mips = " + outputTex.mipmapCount );
		
		blurObj = new GameObject( "loading_ss" );
		blurObj.layer = this.gameObject.layer;
		
		blurTexture = blurObj.AddComponent<GUITexture>();
		blurTexture.texture = outputTex;
		// Starts fully transparent because alpha is still zero here; Update then raises it.
		blurTexture.color = new Color(0.5f, 0.5f, 0.5f, alpha);
		alpha = 0.0f;
		// A GUITexture uses x and y as normalized screen position, so 0.5 centres it; z sets its
		// draw order.
		blurObj.transform.localPosition = new Vector3(0.5f,0.5f,10000f);
		
		GUITexture gt = (GUITexture)this.gameObject.GetComponent(typeof(GUITexture));
		if (gt != null)
		{
			gt.enabled = true;
		}
	}

	/// <summary>
	/// Convolves the texture with the kernel and normalizes by the weights that landed inside the
	/// image, so edges aren't darkened.
	/// </summary>
	private Texture2D ApplyFilter(Texture2D texture, float[,] filter) 
	{
		Texture2D output = new Texture2D(texture.width, texture.height, texture.format, false);
		Color[] iColor = texture.GetPixels();
		Color[] oColor = new Color[iColor.Length];
		bool alphaOne = false;
		float aBias = 0;
		// GetUpperBound is length minus one and the loops run up to it, so a size-5 kernel samples
		// a 5 by 5 window centred on the pixel.
		float upperBoundX = filter.GetUpperBound(0);
		float upperBoundY = filter.GetUpperBound(1);
		int width = texture.width;
		int height = texture.height;

		for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < height; y++)
			{
				// init working variables
				float redAcc = 0;
				float greenAcc = 0;
				float blueAcc = 0;
				float divisor = 0;
				int setOffX = (int)(-1f*upperBoundX/2);
				int idx = x + y*width;

				for (int fx = 0; fx <= upperBoundX; fx++)
				{
					if (((setOffX + x) < width) && ((setOffX + x) >= 0))
					{
						int setOffY = (int)(-1f*upperBoundY/2);
						for (int fy = 0; fy <= upperBoundY; fy++)
						{
							if (((setOffY + y) < height) && ((setOffY + y) >= 0))
							{
								Color pix = iColor[setOffX+x + ((setOffY+y)*width)];
								
								redAcc += (filter[fx,fy] * pix.r); // we acumulate the current pixel Red component multiplying it with the kernel
								greenAcc += (filter[fx,fy] *pix.g); // same to the green
								blueAcc += (filter[fx,fy] *pix.b); // same to the blue
								divisor += filter[fx,fy]; // the divisor to acumulate equal to the sum of the elements of the kernel matrix
							}
							setOffY++;
						}
					}
					setOffX += 1;
				}
				Color oc = iColor[idx];
				// With no kernel weight inside the image the divisor is forced to 1 to avoid
				// dividing by zero.
				if (divisor == 0) divisor=1;
				if (divisor > 0) 
				{
					// you need to divide each pixel per the sum of the kernel for non-periodic kernel
					if (alphaOne) {
						redAcc = Math.Abs(redAcc);
						greenAcc = Math.Abs(greenAcc);
						blueAcc = Math.Abs(blueAcc);
					}

					redAcc = redAcc/divisor + aBias;;
					redAcc = Mathf.Clamp(redAcc, 0, 1); // we clamp the pixel RGB component between 0 and 1
					greenAcc = greenAcc/divisor + aBias;
					greenAcc = Mathf.Clamp(greenAcc, 0, 1);
					blueAcc = blueAcc/divisor + aBias;
					blueAcc = Mathf.Clamp(blueAcc, 0, 1);
					oc = new Color(redAcc / 1f, greenAcc / 1f, blueAcc / 1f); // we recreate the pixel by combining the 3 components
				}

				oColor[idx] = oc;
			}
		}
		output.SetPixels( oColor );
		output.Apply(false);
		return output;
	}

	void OnDestroy()
	{
		// The backdrop object is created outside this component, so it is destroyed here along
		// with it.
		DestroyImmediate( blurObj );
	}

	void Awake () 
	{	
		StartCoroutine( BlurScreenAtEndOfFrame() );
	}

	/// <summary>
	/// ReadPixels only sees a finished frame, so the screen is read at the end of the frame.
	/// </summary>
	private IEnumerator BlurScreenAtEndOfFrame()
	{
		yield return new WaitForEndOfFrame();
		BlurScreen();
	}
	
	void Update () 
	{
		// The blurred screen is only made at the end of the first frame.
		if (blurTexture != null && alpha < 0.5f)
		{
			// Alpha grows by 0.1 per second, reaching 0.5 after about five seconds; the mip bias
			// grows with it and blurs the image further.
			alpha += Time.deltaTime*0.1f;
			blurTexture.color = new Color(0.5f, 0.5f, 0.5f, alpha);
			blurTexture.texture.mipMapBias = alpha*10f;
		}
	}
}
