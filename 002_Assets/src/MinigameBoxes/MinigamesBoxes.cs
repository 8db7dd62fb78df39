using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Builds a tile map. It cuts tileTexture into tileSize squares, keys each square by the matching
/// entry of tileChars, and then places one tile per character of mapData on a one-unit grid.
/// </summary>
public class MinigamesBoxes : MonoBehaviour
{
    public TextAsset mapData;
    private readonly Dictionary<string, UnityEngine.Sprite> spriteData = new Dictionary<string, UnityEngine.Sprite>();
    public string[] tileChars;
    public Texture2D tileTexture;
    public int tileSize = 64;

    private void Awake()
    {
        // Integer division drops partial tiles at the edges; for example, 256×128 at 64 gives 4×2
        // tiles.
        var textureWidth = tileTexture.width/tileSize; //x number sprites
        var textureHeight = tileTexture.height/tileSize; //y

        for (var y = 0; y < textureHeight; y++)
        {
            for (var x = 0; x < textureWidth; x++)
            {
                // Tiles are numbered row by row from the top-left. Once idx passes the end of
                // tileChars, every later idx is larger, so no more sprites are added.
                var idx = x + y*textureWidth;
                if (idx >= tileChars.Length) break;

                // create a string that matches with the characters in the tileChars
                var spriteDataKey = tileChars[idx];
                // create rect with the right region of the sprite inside the texture
                var spriteRect = new Rect(x*tileSize, (textureHeight - 1 - y)*tileSize, tileSize, tileSize);
                    //regiao do sprite na textura
                // create a sprite with a specific area within the source texture. RETORNA SPRITE COM A REGIAO DA TEXTURA SELECIONADO
                spriteData[spriteDataKey] = UnityEngine.Sprite.Create(tileTexture, spriteRect, Vector2.zero, tileSize);
            }
        }
    }

    private void Start()
    {
        var mapString = mapData.text; //retorna as letras referentes ao mapa.txt
        var lines = mapString.SplitNewLines();
            //separa as linhas. lines[0]="hello\r" que contem as letras das sprites a desenhar e linhas[1]="world "

        for (var y = 0; y < lines.Length; y++)
        {
            for (var x = 0; x < lines[y].Length; x++)
            {
                var spriteDataKey = lines[y][x].ToString(CultureInfo.InvariantCulture); //letra do char a analisar
                // Every character, including spaces and ones with no tile, gets a GameObject; it
                // only gets a sprite if its key exists.
                var tileObject = new GameObject("Tile" + x + "_" + y);
                    //cria uma gameobject com o nome asociado a linha e coluna desse char
                var spriteRenderer = tileObject.AddComponent<SpriteRenderer>(); //cria um renderer na gameobject
                // Line y is placed at -y, so the first line of the map is at the top.
                tileObject.transform.localPosition = new Vector3(x, -y, 0);
                    //coloca a gameobject na posicao em x e -y da letra (char) a analizar
                if (spriteData.ContainsKey(spriteDataKey)) //se o mapa[x][y] estiver na chave criada anteriormente
                    spriteRenderer.sprite = spriteData[spriteDataKey]; //atribuição da sprite a gameobject
            }
        }
    }

    private void Update()
    {
    }
}
