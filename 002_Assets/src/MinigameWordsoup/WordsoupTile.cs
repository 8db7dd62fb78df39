/*
 * A word-grid cell made of a background sprite with a centred black label in front of it at Z
 * -0.5. Create adds the component and then builds the children. Size changes resize both children.
 */
using UnityEngine;

namespace MinigameWordsoup
{
    public class WordsoupTile : GuiContainer
    {
        private GuiSprite background;
        public int Col;
        private GuiLabel middleLabel;
        public int Row;

        public bool Locked
        {
            get { return !Interactive; }
            // Locking disables interaction and turns the background green; unlocking leaves the
            // colour as it was.
            set
            {
                Interactive = !value;
                if (value)
                    background.Color = Color.green;
            }
        }

        public string MiddleText
        {
            get { return middleLabel.Text; }
            set { middleLabel.Text = value; }
        }

        public static WordsoupTile Create(Gui layer, SpriteSheet sheet, SpriteFont font)
        {
            var gameObject = new GameObject("WordsoupTile");
            var wordsoupTile = gameObject.AddComponent<WordsoupTile>();
            wordsoupTile.InitializeWordsoupTile(layer, sheet, font);
            return wordsoupTile;
        }

        public void Highlight(bool value)
        {
            // Locked tiles ignore highlighting, which keeps them green.
            if (Locked)
                return;

            background.Color = value ? Color.red : Color.white;
        }

        protected override void OnSizeChanged()
        {
            base.OnSizeChanged();

            background.Size = Size;
            middleLabel.Size = Size;

            // A tile 80 units tall gets a 52-unit font.
            middleLabel.FontSize = middleLabel.Height*0.65f;
        }

        private void InitializeWordsoupTile(Gui layer, SpriteSheet sheet, SpriteFont font)
        {
            InitializeGuiObject(layer, true);
            name = "Tile";

            background = CreateSprite(false, sheet, "celula");
            background.Color = Color.white;
            background.name = "Background";

            middleLabel = CreateLabel(false, font);
            middleLabel.Z = -0.5f;
            middleLabel.Color = Color.black;
            middleLabel.VerticalAlignment = VerticalAlignment.Middle;
            middleLabel.HorizontalAlignment = HorizontalAlignment.Center;
        }
    }
}
