// Stands in for the text-mesh plug-in's SpriteText component: it keeps its text and settings and draws nothing.
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	public enum Alignment_Type
	{
		Left,
		Center,
		Right
	}

	public string Text = "";
	public float maxWidth;
	public float characterSize = 1;
	public Color color = Color.white;
	public Alignment_Type alignment = Alignment_Type.Left;

	public void SetCharacterSize( float size )
	{
		this.characterSize = size;
	}

	public void SetColor( Color c )
	{
		this.color = c;
	}

	public void SetAlignment( Alignment_Type a )
	{
		this.alignment = a;
	}
}
