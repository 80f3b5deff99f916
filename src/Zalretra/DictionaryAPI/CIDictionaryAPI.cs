using System;
using System.Collections.Generic;

namespace Zalretra.DictionaryAPI
{
	public class CIDictionaryAPI
	{
	}
}
