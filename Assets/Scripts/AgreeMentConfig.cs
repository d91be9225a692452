/*
 * Read-only agreement row holding an id and its text.
 */
using YoukiaCore;

public class AgreeMentConfig : Config
{
	public readonly long id;

	public readonly string txt;

}
