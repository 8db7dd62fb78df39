/*
 * Horizontal, vertical or no direction, for the crossed-words minigame.
 */
namespace MinigameCrossedWords
{
    public enum Direction { Horizontal, Vertical, None }
}
