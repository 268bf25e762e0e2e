/*
 * Holds four strings: a key, an image, a title and a description. Key and Description are each a
 * getter and setter method pair, while IMG and TITULO are properties. The constructor assigns all
 * four through these members, so a new instance never starts with a field left unset by mistake.
 */
using System;

public sealed class TitledImage
{
	private string key;

	private string image;

	private string title;

	private string description;

	public string Key()
	{
		return key;
	}

	public void Key(string value)
	{
		key = value;
	}

	public string IMG
	{
		get
		{
			return image;
		}
		set
		{
			image = value;
		}
	}

	public string TITULO
	{
		get
		{
			return title;
		}
		set
		{
			title = value;
		}
	}

	public string Description()
	{
		return description;
	}

	public void Description(string value)
	{
		description = value;
	}

	public TitledImage(string key, string image, string title, string description)
	{
		Key(key);
		IMG = image;
		TITULO = title;
		Description(description);
	}
}
