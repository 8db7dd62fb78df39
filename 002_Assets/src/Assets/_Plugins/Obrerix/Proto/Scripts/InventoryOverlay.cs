/*
 * Shows the player's inventory as a sliding panel. Open builds one thumbnail sprite per item in a
 * four-column scrollable grid, selects the grid state and runs a coroutine that slides the movable
 * panel into place while fading in the dim background. Tapping a thumbnail turns its column and
 * row back into an index into Inventory.Items and switches to an info state with a large image and
 * the item's text; the back button or the large image returns to the grid. Tapping the dim area or
 * the exit button runs the reverse slide, then Hide destroys the sprites made by that Open and
 * GameManager.IsInteractive is set back to true. The animating flag makes Open, Close and
 * thumbnail taps do nothing while a slide runs.
 */
using System;
using System.Collections;
using System.Linq;
using Obrerix.Data;
using Obrerix.Model;
using UnityEngine;

namespace Obrerix.Proto
{
    public class InventoryOverlay : Overlay
    {
        /// <summary>
        /// Seconds each open and close slide takes.
        /// </summary>
        private const float AnimationDuration = 0.35f;

        // Layout constants
        private const int Cols = 4;
        /// <summary>
        /// Rows visible at once; cell height is the grid height divided by this, and any further
        /// rows are reached by scrolling.
        /// </summary>
        private const int Rows = 2;
        /// <summary>
        /// Inset passed to BoundsHelper.Padding for each grid cell before a thumbnail is fitted
        /// into it.
        /// </summary>
        private const float ThumbnailPadding = 10.0f;

        /// <summary>
        /// True from Open or Close until the matching coroutine ends, so a second slide cannot
        /// start and the view cannot switch to item info mid-slide.
        /// </summary>
        private bool animating;

        // GUI Components
        private GuiButton backButton;
        private GuiSprite background;
        /// <summary>
        /// Dim level captured in Start; both slides fade the background between zero and this
        /// value.
        /// </summary>
        private float backgroundAlpha;
        private GuiScrollableLabel descriptionLabel;
        private GuiSprite exitButton;
        private GuiContainer infoContainer;
        private GuiSprite infoSprite;
        /// <summary>
        /// Scrollable grid that holds the thumbnails; its Bounds also set the cell layout used for
        /// the info image and the back button.
        /// </summary>
        private GuiScrollableContainer itemContainer;
        /// <summary>
        /// Parent of the panel's parts; its Y is lerped from an off-screen offset to 0 on open and
        /// back again on close.
        /// </summary>
        private GuiContainer movable;
        private SpriteSheet spriteSheet;
        /// <summary>
        /// Thumbnails made by the current Open, kept so Hide can destroy every one of them.
        /// </summary>
        private readonly System.Collections.Generic.List<GuiSprite> sprites = new System.Collections.Generic.List<GuiSprite>();

        /// <summary>
        /// Read from game state on each access rather than cached, so it reflects items added or
        /// removed while the overlay is closed.
        /// </summary>
        public Inventory Inventory
        {
            get
            {
                return GameManager.State.Dynamic.Inventory;
            }
        }

        private GameManager GameManager { get; set; }

        /// <summary>
        /// Builds the overlay under parent and sets its sprite sheet and manager through Initialize
        /// right after creation.
        /// </summary>
        public static InventoryOverlay Create(GuiContainer parent, ScenarioModel scenario, GameManager manager)
        {
            var result = Create<InventoryOverlay>(parent, "Inventory");
            result.Initialize(scenario, manager);
            return result;
        }

        /// <summary>
        /// Changes only the inventory model; a grid that is already open is not rebuilt until the
        /// next Open.
        /// </summary>
        public void AddItem(string itemId)
        {
            GameManager.State.Dynamic.Inventory.AddItem(itemId, null);
        }

        public bool HasItem(string itemId)
        {
            return GameManager.State.Dynamic.Inventory.HasItem(itemId);
        }

        /// <summary>
        /// Does nothing while a slide runs. Thumbnails are built before the container is made
        /// visible, so the first visible frame already holds the grid.
        /// </summary>
        public void Open()
        {
            if (animating)
            {
                return;
            }

            animating = true;
            CreateItemSprites(Inventory.Items);

            // Activate the container
            Container.Visible = true;

            // The overlay always reopens on the grid with both scroll positions reset, even if it
            // was closed from the info view.
            SetState(State.Item);

            StartCoroutine(OpenCoroutine());
        }

        public void RemoveItem(string itemId)
        {
            GameManager.State.Dynamic.Inventory.RemoveItem(itemId);
        }

        /// <summary>
        /// Maps a grid index to its padded cell, filling rows left to right. Example: bounds 400 by
        /// 200 and index 5 give row 1 and col 1, a cell of 100 by 100 at (x + 100, y + 100) before
        /// padding. Indexes of 8 and above fall below the bounds, in the scrolled part of the
        /// content.
        /// </summary>
        private static Rect GetRectForItem(Rect bounds, int index)
        {
            var row = index / Cols;
            var col = index % Cols;

            var itemWidth = bounds.width / Cols;
            var itemHeight = bounds.height / Rows;

            var itemBounds = new Rect(bounds.x + col * itemWidth, bounds.y + row * itemHeight, itemWidth, itemHeight);
            return BoundsHelper.Padding(itemBounds, ThumbnailPadding);
        }

        private void Close()
        {
            if (animating)
            {
                return;
            }

            animating = true;
            StartCoroutine(CloseCoroutine());
        }

        private IEnumerator CloseCoroutine()
        {
            // Off-screen offset: the negated absolute y of movable's relative corner (1, 1), so
            // the panel moves away by its full height.
            var target = -movable.RelativeToAbsolute(new Vector2(1, 1)).y;

            var interpolator = Interpolator.Lerp(0, 1, AnimationDuration, true);
            while (interpolator.MoveNext())
            {
                var t = (float)interpolator.Current;

                background.Alpha = Mathf.Lerp(backgroundAlpha, 0, t);
                movable.Y = Mathf.Lerp(0, target, t);

                yield return null;
            }

            // Hide runs only after the slide ends, so the thumbnails stay on screen while the
            // panel moves out.
            Hide();

            // Hands input back to the game once the overlay is gone.
            GameManager.IsInteractive = true;

            animating = false;

            yield return null;
        }

        private void CreateInfoContent(ItemModel item)
        {
            // The large image uses the grid's first cell as its box, so it appears at the top-left
            // of the info area.
            infoSprite = Container.CreateSprite(true, spriteSheet, item.Image);
            infoSprite.Bounds = BoundsHelper.Fit(GetRectForItem(itemContainer.Bounds, 0), infoSprite.OriginalSize);
            infoSprite.name = item.Id;
            infoSprite.TouchTap += () => SetState(State.Item);
            // Parented to infoContainer so it shows and hides with the info state.
            infoSprite.Parent = infoContainer.transform;

            // Builds the name in colored rich text, a blank line, then the description; both go
            // through the static string table only when the item is marked localizable.
            descriptionLabel.Text = "\n<color=#286BAD>" + (item.Localizable ? GameManager.State.Static.GetString(item.NameOrId) : item.NameOrId) + "</color>\n\n"
                                    + (item.Localizable ? GameManager.State.Static.GetString(item.Description) : item.Description);
        }

        private void CreateItemSprites(System.Collections.Generic.IEnumerable<ItemModel> items)
        {
            // row starts at -1 so that with no items the content height below works out to
            // itemHeight * 0 = 0.
            var index = 0;
            var row = -1;

            // Clear previous content
            itemContainer.Progress = 0;
            // Scroll and content height are zeroed before controls are added so the size of
            // earlier content does not carry over.
            itemContainer.SetContentHeight(0);

            foreach (var item in items)
            {
                var col = index % Cols;
                row = index/Cols;

                // Create sprite
                var sprite = Container.CreateSprite(true, spriteSheet, item.Image);
                // Thumbnails are created on Container rather than movable, so each cell is shifted
                // by movable's current Y to line up with the grid while the panel is still
                // off-screen; the same offset is passed to AddScrollableControl.
                sprite.Bounds = BoundsHelper.Fit(GetRectForItem(BoundsHelper.Translate(itemContainer.Bounds, 0, movable.Y), index), sprite.OriginalSize);
                sprite.AutoUpdateClipBounds = false;

                // row is declared outside the loop, so a lambda capturing it directly would see
                // the last row for every sprite; these per-iteration copies keep each thumbnail's
                // own cell.
                var tempCol = col;
                var tempRow = row;
                sprite.TouchTap += () => OnShowInfo(tempCol, tempRow);

                sprite.Z = -0.1f;
                sprite.name = item.NameOrId + " (Item " + index + ")";
                itemContainer.AddScrollableControl(sprite, new Vector2(0, movable.Y));

                sprites.Add(sprite);
                index++;
            }

            var itemHeight = itemContainer.Height / Rows;
            // Content height covers each used row: 5 items end on row 1 and give two rows of
            // height, 9 items give three rows and the grid scrolls.
            itemContainer.SetContentHeight(itemHeight * (row + 1));
        }

        private void DestroyInfo()
        {
            // Can be called repeatedly or before any info was shown; clearing the field makes the
            // next call do nothing.
            if (infoSprite != null)
            {
                Destroy(infoSprite.gameObject);
                infoSprite = null;
            }
        }

        private void DestroyItems()
        {
            foreach (var sprite in sprites)
            {
                Destroy(sprite.gameObject);
            }

            sprites.Clear();
        }

        /// <summary>
        /// Leaves the overlay hidden with none of the per-open sprites left; Start also calls it so
        /// the overlay begins closed.
        /// </summary>
        private void Hide()
        {
            // Hide to avoid interaction
            Container.Visible = false;

            DestroyItems();
            itemContainer.SetContentHeight(0);

            DestroyInfo();
        }

        private void Initialize(ScenarioModel scenario, GameManager game)
        {
            // This scenario sheet supplies the item images for both the thumbnails and the info
            // image.
            spriteSheet = EngineLoader.LoadScenarioSheet(scenario);

            GameManager = game;
        }

        /// <summary>
        /// x and y are the column and row captured when the thumbnail was built; the call is
        /// ignored during a slide or when there is no inventory.
        /// </summary>
        private void OnShowInfo(int x, int y)
        {
            if (animating)
            {
                return;
            }

            if (Inventory == null)
            {
                return;
            }

            // Get item
            var items = Inventory.Items.ToArray();
            // Assumes Items enumerates in the same order as when the thumbnails were built; the
            // range check below covers items removed since then.
            var index = y * Cols + x;

            if (index >= items.Length)
            {
                return;
            }

            var item = items[index];

            // Create info container
            DestroyInfo();
            // The previous info image is destroyed first so only one exists at a time.
            CreateInfoContent(item);
            SetState(State.Info);
        }

        private IEnumerator OpenCoroutine()
        {
            // Same off-screen offset as the close slide; the panel starts there and is lerped to Y
            // = 0.
            var target = -movable.RelativeToAbsolute(new Vector2(1, 1)).y;

            var interpolator = Interpolator.Lerp(0, 1, AnimationDuration, true);
            while (interpolator.MoveNext())
            {
                var t = (float)interpolator.Current;

                background.Alpha = Mathf.Lerp(0, backgroundAlpha, t);
                movable.Y = Mathf.Lerp(target, 0, t);

                yield return null;
            }

            animating = false;

            yield return null;
        }

        /// <summary>
        /// Switching in either direction also scrolls the grid and the description back to the
        /// start.
        /// </summary>
        private void SetState(State state)
        {
            itemContainer.Progress = 0;
            descriptionLabel.Progress = 0;

            switch (state)
            {
                case State.Item:
                    infoContainer.Visible = false;
                    itemContainer.Visible = true;
                    break;
                case State.Info:
                    infoContainer.Visible = true;
                    itemContainer.Visible = false;
                    break;
            }
        }

        private void Start()
        {
            // Transparent clickable dimm
            background = Container.CreateSprite(true, Global.Instance.GuiSpriteSheet, "white");
            // Full-screen half-transparent black layer at Z 1.1 behind the panel; tapping it
            // closes the overlay.
            background.name = "ExitArea";
            background.RelativeBounds = Rect.MinMaxRect(0, 0, 1, 1);
            background.TouchTap += Close;
            background.Z = 1.1f;
            background.Color = new Color(0, 0, 0, 0.5f);

            // Read after Color sets an alpha of 0.5, so the fades return to that level.
            backgroundAlpha = background.Alpha;

            // Create movable container
            movable = Container.CreateContainer();
            movable.name = "Movable";

            // Create top sprite with label
            var top = movable.CreateSprite(true, Global.Instance.GuiSpriteSheet, "topInventory");
            // Header art fitted by height into the relative band from 0.05 to 0.35 and centered.
            top.Bounds = BoundsHelper.Fit(top.RelativeToAbsolute(Rect.MinMaxRect(0, 0.05f, 1, 0.35f)), top.OriginalSize, FitType.FitHeightCenter);
            top.Z = -0.02f;
            top.Localizable = true;

            // Create left items frame sprite
            var margin = 15.0f;
            var layoutBorder = 0.05f;
            var frame = movable.CreateSprite(true, Global.Instance.GuiSpriteSheet, "fundoInventaryMiolo");
            // Left frame runs from the header's left edge to 0.05 short of its right edge, and
            // from 0.1 above the header's bottom down to 0.95; the next line trims margin from its
            // left side.
            frame.Bounds = frame.RelativeToAbsolute(Rect.MinMaxRect(top.RelativeBounds.x, top.RelativeBounds.yMax - layoutBorder * 2, top.RelativeBounds.xMax - layoutBorder, 1 - layoutBorder));
            frame.Bounds = Rect.MinMaxRect(frame.X + margin, frame.Y, frame.X + frame.Width, frame.Y + frame.Height);
            frame.Z = 0.5f;

            // Create right info frame sprite
            var info = movable.CreateSprite(true, Global.Instance.GuiSpriteSheet, "fundoLateralInventory");
            // Side panel is the 0.05-wide strip right of the frame over the same height, with
            // margin trimmed from its right side.
            info.Bounds = info.RelativeToAbsolute(Rect.MinMaxRect(top.RelativeBounds.xMax - layoutBorder, top.RelativeBounds.yMax - layoutBorder * 2, top.RelativeBounds.xMax, 1 - layoutBorder));
            info.Bounds = Rect.MinMaxRect(info.X, info.Y, info.X + info.Width - margin, info.Y + info.Height);
            info.Z = 0.5f;

            // Create frame/info separator sprite
            var separatorWidth = movable.PixelToAbsolute(2);
            // Two pixels in absolute units; the separator is then centered on the frame/panel
            // boundary by moving it left by half its width.
            var separator = movable.CreateSprite(false, Global.Instance.GuiSpriteSheet, "separadorJournalVertical");
            separator.Bounds = info.Bounds;
            separator.Width = separatorWidth;
            separator.Color = Color.black;
            separator.X -= separator.Width/2;
            separator.Z = -0.015f;

            // Exit button
            exitButton = movable.CreateButton(true, Global.Instance.GuiSpriteSheet, "btnCloseJournal", "btnCloseJournalHit");
            exitButton.name = "ExitButton";
            // Exit button goes in the rightmost 8 percent of the header, padded by 2 percent of
            // the header width, nudged by small fractions of the header height, then fitted by
            // width to the bottom.
            exitButton.Bounds = BoundsHelper.Fit(BoundsHelper.Translate(BoundsHelper.Padding(Rect.MinMaxRect(top.Bounds.xMax - top.Bounds.width * 0.08f, top.Bounds.y, top.Bounds.xMax, top.Bounds.yMax), top.Bounds.width * 0.02f), -top.Height * 0.04f, -top.Height * 0.08f), exitButton.OriginalSize, FitType.FitWidthBottom);
            exitButton.Z = top.Z - 0.01f;
            exitButton.TouchRelease += Close;

            // Create item container (elevator)
            var elevatorSize = new Vector2(info.Width*0.5f, 0);
            // Scrollbar width is half the side panel's width.
            itemContainer = movable.CreateScrollableContainer(Global.Instance.FontNormal, "elevadorJournal", elevatorSize, 0);
            itemContainer.name = "ItemContainer";
            // Grid area is the frame with an extra inset of 10 percent of its height on one side,
            // then 5 percent relative padding.
            itemContainer.Bounds = BoundsHelper.PaddingRelative(BoundsHelper.Padding(frame.Bounds, 0, 0, frame.Height * 0.1f, 0), 0.05f, 0.05f);
            // Offset from the grid's right edge that centers the scrollbar horizontally inside the
            // side panel.
            itemContainer.ElevatorOffset = info.Bounds.x - itemContainer.Bounds.xMax + (info.Width / 2 - elevatorSize.x / 2);
            itemContainer.Z = -0.01f;
            itemContainer.SetContentHeight(0);

            // Create item info container
            infoContainer = movable.CreateContainer();
            infoContainer.name = "InfoContainer";
            infoContainer.Z = -0.01f;
            // The info view takes exactly the grid's area, so the two states swap in place.
            infoContainer.Bounds = itemContainer.Bounds;

            descriptionLabel = infoContainer.CreateScrollableLabel(Global.Instance.FontNormal, "elevadorJournal", elevatorSize, 0);
            descriptionLabel.name = "ItemContainer";
            // Description fills the right three quarters of the info area, inset on one side by
            // the gap between frame and grid; the left quarter holds the large image.
            descriptionLabel.Bounds = BoundsHelper.Padding(Rect.MinMaxRect(infoContainer.Width * 0.25f, 0, infoContainer.Width, infoContainer.Height), ((itemContainer.X - frame.X)), 0, 0, 0);
            descriptionLabel.ElevatorOffset = info.Bounds.x - itemContainer.Bounds.xMax + (info.Width / 2 - elevatorSize.x / 2);
            descriptionLabel.Z = -0.01f;
            // Font size is a twelfth of the label height.
            descriptionLabel.FontSize = descriptionLabel.Height/12;
            descriptionLabel.Color = Color.black;

            // Back button
            backButton = movable.CreateButton(true, Global.Instance.GuiSpriteSheet, "btnBackInventoryDetail", "btnBackInventoryDetailHit");
            // Back button sits in cell 4, the first cell of the second row, with its bottom on
            // that cell's bottom edge and a height of 0.05 in relative units.
            var itemBounds = GetRectForItem(itemContainer.Bounds, 4);
            backButton.Bounds = BoundsHelper.Fit(Rect.MinMaxRect(itemBounds.x, itemBounds.yMax - backButton.RelativeToAbsolute(new Vector2(0, 0.05f)).y, itemBounds.xMax, itemBounds.yMax), backButton.OriginalSize, FitType.FitHeightLeft);
            backButton.Localizable = true;
            backButton.Z = -0.01f;
            // Parented to infoContainer so it is shown only in the info state.
            backButton.Parent = infoContainer.transform;
            backButton.TouchTap += () =>
                {
                    if (!animating)
                    {
                        SetState(State.Item);
                    }
                };

            Hide();
        }

        /// <summary>
        /// Grid of thumbnails versus the single-item detail view.
        /// </summary>
        private enum State
        {
            Item,
            Info
        }
    }
}
