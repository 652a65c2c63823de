/*
 * Tests the sliding canvas that pages a row of menu tiles sideways. NewCanvas builds a canvas
 * whose pages are 0.5 apart, with a slide range from 0.1 down to -1.6, and attaches one tile to
 * it. Each test then either calls the paging methods directly or drags with the mouse through
 * Drag, and checks totalSlideX, the snapped page and the tile's position.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MenuComponentsTests : GameTest
{
	private static SlideCanvas NewCanvas(out GameObject o_tile)
	{
		SlideCanvas l_canvas = null;
		GameObject l_tile = null;
		// Build runs the setup inside the engine host; the locals are only read out after it
		// returns.
		EngineHost.Build(() =>
		{
			l_canvas = new GameObject("Canvas").AddComponent<SlideCanvas>();
			l_tile = new GameObject("Tile");
			l_tile.transform.position = new Vector3(1.25f, 0.5f, 0);
			l_canvas.snapX = 0.5f;
			l_canvas.maxX = 0.1f;
			l_canvas.minX = -0.5f * 3 - 0.1f;
			l_canvas.m_attachedGUIs = new List<GameObject> { l_tile };
		});
		o_tile = l_tile;
		// One frame step lets the new canvas start before a test moves it.
		EngineHost.Step(Player.c_step);
		return l_canvas;
	}

	private static void Drag(float p_fromX, float p_toX)
	{
		// The button stays held after the second step, so the caller decides when and where to
		// release it.
		EngineHost.SetMouse(new Vector3(p_fromX, 320, 0), true);
		EngineHost.Step(Player.c_step);
		EngineHost.SetMouse(new Vector3(p_toX, 320, 0), true);
		EngineHost.Step(Player.c_step);
	}

	[Fact]
	public void SlideCanvasPagesMoveTheAttachedTilesAndStayInRange()
	{
		SlideCanvas l_canvas = NewCanvas(out GameObject l_tile);

		l_canvas.SetSnappedPosition(-2);
		Assert.Equal(-1.0f, l_canvas.totalSlideX, 3);
		Assert.Equal(-2, l_canvas.GetSnappedPosition());
		// The tile moved by the slide itself: 1.25 + (-1.0) = 0.25.
		Assert.Equal(0.25f, l_tile.transform.position.x, 3);

		l_canvas.SetSnappedPosition(-9);
		// The page is clamped to -3 (-1.5), not to minX (-1.6).
		Assert.Equal(-1.5f, l_canvas.totalSlideX, 3);
		l_canvas.SetSnappedPosition(5);
		Assert.Equal(0.0f, l_canvas.totalSlideX, 3);

		l_canvas.SetSnappedSlidePosition(-1);
		Run(2);
		Assert.Equal(-0.5f, l_canvas.totalSlideX, 3);
	}

	[Fact]
	public void SlideCanvasDragIsClampedAndSnapsToTheNearestPageOnRelease()
	{
		SlideCanvas l_canvas = NewCanvas(out GameObject l_tile);

		Drag(900, -900);
		// While held, the drag stops at minX (-1.6), past the last page.
		Assert.Equal(-1.6f, l_canvas.totalSlideX, 3);
		EngineHost.SetMouse(new Vector3(-900, 320, 0), false);
		Run(2);
		Assert.Equal(-1.5f, l_canvas.totalSlideX, 3);

		l_canvas.SetSnappedPosition(-1);
		Drag(600, 312);
		// From page -1 (-0.5), a 288 px drag moves the slide by 0.3, to -0.8.
		Assert.Equal(-0.8f, l_canvas.totalSlideX, 3);
		EngineHost.SetMouse(new Vector3(312, 320, 0), false);
		Run(2);
		// -0.8 / 0.5 = -1.6 pages, which rounds to page -2.
		Assert.Equal(-2, l_canvas.GetSnappedPosition());
	}
}
