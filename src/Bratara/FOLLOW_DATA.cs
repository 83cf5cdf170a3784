/*
 * Holds one page of string ids plus the next and previous cursors, each in numeric and string
 * form.
 */
using System.Collections.Generic;

namespace Bratara
{
	public sealed class FOLLOW_DATA
	{
		public	List<string>	ids					=	null;
		public	long			next_cursor			=	0;
		public	string			next_cursor_str		=	null;
		public	long			previous_cursor		=	0;
		public	string			previous_cursor_str	=	null;
	}
}
