// Stand-in for the panel host's model (BelneVel.KRCModel), which cannot be had: its language service,
// which reads a module's texts from the module's data file beside the plug-in, and the command map's
// CommandItem.
using System;
using System.Collections.Generic;
using System.IO;

namespace BelneVel.KRCModel
{
	public interface IKRCModel
	{
		Language Language { get; }
	}

	/// <summary>
	/// The model that the host hands a plug-in on connection.
	/// </summary>
	public class HostModel : IKRCModel
	{
		private Language language;

		public HostModel(string directory)
		{
			this.language = new Language(directory);
		}
		public Language Language
		{
			get { return this.language; }
		}
	}

	/// <summary>
	/// Language service. A module's data file "module.ini" holds sections "[name]" of lines
	/// "key=value": the section "Languages", a section of texts per language, one per soft-key bar.
	/// </summary>
	public class Language
	{
		#region local variables
		private string directory;
		private Dictionary<string, Dictionary<string, List<KeyValuePair<string, string>>>> modules =
			new Dictionary<string, Dictionary<string, List<KeyValuePair<string, string>>>>();
		#endregion

		public Language(string directory)
		{
			this.directory = directory;
		}

		/// <summary>
		/// The current language, the name of a text section; the host sets it.
		/// </summary>
		public string Current { get; set; }

		/// <summary>
		/// The key's text in the module's texts for the current language; the key where none.
		/// </summary>
		public string GetLanguageString(string module, string key)
		{
			foreach (KeyValuePair<string, string> entry in this.GetSection(module, this.Current))
			{
				if (entry.Key == key)
				{
					return entry.Value;
				}
			}
			return key;
		}

		/// <summary>
		/// The entries of a section of the module's data file, in their order; read once a module.
		/// </summary>
		public List<KeyValuePair<string, string>> GetSection(string module, string section)
		{
			Dictionary<string, List<KeyValuePair<string, string>>> sections;
			if (!this.modules.TryGetValue(module, out sections))
			{
				sections = new Dictionary<string, List<KeyValuePair<string, string>>>();
				List<KeyValuePair<string, string>> entries = null;
				foreach (string line in File.ReadAllLines(Path.Combine(this.directory, module + ".ini")))
				{
					string text = line.Trim();
					int equals = text.IndexOf('=');
					if (text.StartsWith("["))
					{
						entries = new List<KeyValuePair<string, string>>();
						sections[text.Trim('[', ']')] = entries;
					}
					else if ((equals > 0) && !text.StartsWith(";"))
					{
						entries.Add(new KeyValuePair<string, string>(text.Substring(0, equals), text.Substring(equals + 1)));
					}
				}
				this.modules[module] = sections;
			}
			List<KeyValuePair<string, string>> found;
			return sections.TryGetValue(section ?? "", out found) ? found : new List<KeyValuePair<string, string>>();
		}
	}
}

namespace BelneVel.KRCModel.Commands
{
	/// <summary>
	/// An entry of a plug-in's command map: a command id and its handler.
	/// </summary>
	public class CommandItem
	{
		public CommandItem(short id, Action<object[]> handler)
		{
			this.Id = id;
			this.Handler = handler;
		}
		public short Id { get; private set; }
		public Action<object[]> Handler { get; private set; }
	}
}
