/*
 * Compiles CRPL text in two passes. Tokenize splits each line into whitespace-separated tokens,
 * keeping quoted strings whole and dropping text after '#'. Build then turns each token into a
 * Command, keeping a stack of open block commands so that every block end can fill in the jump
 * indices the interpreter follows. It holds BREAK commands until their loop closes and resolves
 * CALL targets only after every function has been seen. Compile wraps both passes and turns any
 * CompileException into one error message carrying the line it came from.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

// Turns a CRPL script's text into commands, the function table and the input variables.
public class CrplCompiler {
	/// <summary>
	/// Keyed by enum names in upper case. Build upper-cases each word before lookup, so plain words
	/// are case-insensitive.
	/// </summary>
	static Dictionary<string, CrplCore.STATEMENT> words;
	static Regex intRegex = new Regex("^-?[0-9]+$");
	/// <summary>
	/// A float literal needs a dot: "3.", ".5" and "-2.25" match, while "1e5" and "5" do not.
	/// </summary>
	static Regex floatRegex = new Regex("^-?([0-9]+\\.[0-9]*|\\.[0-9]+)$");

	class Token {
		public string text;
		public int line;
		public Token(string text, int line) {
			this.text = text;
			this.line = line;
		}
	}

	static CrplCompiler() {
		words = new Dictionary<string, CrplCore.STATEMENT>();
		foreach (CrplCore.STATEMENT s in Enum.GetValues(typeof(CrplCore.STATEMENT))) {
			words[s.ToString()] = s;
		}
		// These have forms of their own.
		string[] special = { "PUSH", "READ", "WRITE", "DELETE", "EXISTS", "REFREAD", "REFWRITE", "REFEXISTS", "CALL", "FUNC", "EOS", "NULLCOMMAND" };
		// None of these can be written as a plain word; the literal, prefix, '@' and ':' forms
		// produce them instead.
		foreach (string s in special) {
			words.Remove(s);
		}
	}

	// Compiles the script; on an error the message names the script and the line, and the lists
	// come back empty.
	public bool Compile(string scriptName, string script, out string err, out List<Command> commands, out Dictionary<string, int> funcTable, out Dictionary<string, CrplCore.Data> inputVars, bool logErrors) {
		// The out lists are created before the try, so callers always get non-null collections,
		// even on failure.
		commands = new List<Command>();
		funcTable = new Dictionary<string, int>();
		inputVars = new Dictionary<string, CrplCore.Data>();
		err = null;
		try {
			Build(Tokenize(script == null ? string.Empty : script), commands, funcTable, inputVars);
			return true;
		} catch (CompileException e) {
			err = scriptName + ": line " + e.line + ": " + e.Message;
			commands.Clear();
			funcTable.Clear();
			inputVars.Clear();
			if (logErrors) {
				Debug.Log(err);
			}
			return false;
		}
	}

	class CompileException : Exception {
		public int line;
		public CompileException(int line, string message) : base(message) {
			this.line = line;
		}
	}

	static List<Token> Tokenize(string script) {
		List<Token> tokens = new List<Token>();
		// "\r\n", a lone "\r" and "\n" each count as one line break, so the 1-based line numbers
		// match what an editor shows.
		string[] lines = script.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
		for (int ln = 0; ln < lines.Length; ln++) {
			string line = lines[ln];
			string current = string.Empty;
			bool inToken = false;
			for (int i = 0; i < line.Length; i++) {
				char c = line[i];
				if (c == '"') {
					int end = line.IndexOf('"', i + 1);
					if (end < 0) {
						throw new CompileException(ln + 1, "Unclosed string");
					}
					// The quoted text, quotes included, is glued onto the current token, so spaces
					// and '#' inside quotes stay in it and ParseValue can see the surrounding
					// quotes.
					current += line.Substring(i, end - i + 1);
					inToken = true;
					i = end;
				} else if (c == '#') {
					break;
				} else if (char.IsWhiteSpace(c)) {
					if (inToken) {
						tokens.Add(new Token(current, ln + 1));
					}
					current = string.Empty;
					inToken = false;
				} else {
					current += c;
					inToken = true;
				}
			}
			if (inToken) {
				tokens.Add(new Token(current, ln + 1));
			}
		}
		return tokens;
	}

	/// <summary>
	/// Gives null when the text is not a literal, which Build takes to mean a word.
	/// </summary>
	static CrplCore.Data ParseValue(string text, int line) {
		if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"') {
			return new CrplCore.Data(text.Substring(1, text.Length - 2));
		}
		if (intRegex.IsMatch(text)) {
			int i;
			// Text that looks like an integer but does not fit an int, such as "99999999999", is
			// an error rather than a float.
			if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) {
				throw new CompileException(line, "Number out of range: " + text);
			}
			return new CrplCore.Data(i);
		}
		if (floatRegex.IsMatch(text)) {
			return new CrplCore.Data(float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture));
		}
		return null;
	}

	static void Build(List<Token> tokens, List<Command> commands, Dictionary<string, int> funcTable, Dictionary<string, CrplCore.Data> inputVars) {
		// Open blocks of the body being compiled: indices of IF/ELSE, DO, WHILE/REPEAT, ONCE.
		List<int> open = new List<int>();
		// BREAK commands waiting for the end of their loop, by the loop's command index.
		Dictionary<int, List<int>> breaks = new Dictionary<int, List<int>>();
		List<Command> calls = new List<Command>();
		// True until the first function definition. The main body is the commands before the first
		// ':' token.
		bool inMain = true;
		// Keeps the line of the last token, so an EOS added at the end of a script without
		// functions points at the last line that has code.
		int lastLine = 1;

		foreach (Token t in tokens) {
			string w = t.text;
			lastLine = t.line;
			Command c = null;
			if (w.StartsWith("$") && w.Contains(":")) {
				int colon = w.IndexOf(':');
				CrplCore.Data v = ParseValue(w.Substring(colon + 1), t.line);
				// A name must have at least one character before the colon ("$:5" fails), and the
				// value must be a literal. Input variables add no command.
				if (v == null || colon < 2) {
					throw new CompileException(t.line, "Bad input variable: " + w);
				}
				inputVars[w.Substring(1, colon - 1)] = v;
				continue;
			} else if (w.StartsWith(":") && w.Length > 1) {
				// A block left open in the main body or in the previous function fails here,
				// before the new function starts.
				CloseBody(commands, open);
				if (inMain) {
					commands.Add(new Command(CrplCore.STATEMENT.EOS, t.line));
					inMain = false;
				}
				string fname = w.Substring(1).ToLowerInvariant();
				if (funcTable.ContainsKey(fname)) {
					throw new CompileException(t.line, "Function defined twice: " + fname);
				}
				// The table holds the index of the FUNC command itself; callers start at the
				// command after it.
				funcTable[fname] = commands.Count;
				c = new Command(CrplCore.STATEMENT.FUNC, t.line);
				c.name = fname;
			} else if (w.StartsWith("@") && w.Length > 1) {
				c = new Command(CrplCore.STATEMENT.CALL, t.line);
				c.name = w.Substring(1).ToLowerInvariant();
				// CALL targets are resolved after all tokens, so a function may be called before
				// it is defined. Function names are lowercased both here and at definition.
				calls.Add(c);
			} else if (w == "->!" || w == "<-!" || w == "-?!") {
				c = new Command(w == "->!" ? CrplCore.STATEMENT.REFWRITE : (w == "<-!" ? CrplCore.STATEMENT.REFREAD : CrplCore.STATEMENT.REFEXISTS), t.line);
			} else if (w.Length > 2 && (w.StartsWith("->") || w.StartsWith("<-") || w.StartsWith("--") || w.StartsWith("-?"))) {
				string prefix = w.Substring(0, 2);
				CrplCore.STATEMENT s = prefix == "->" ? CrplCore.STATEMENT.WRITE : (prefix == "<-" ? CrplCore.STATEMENT.READ : (prefix == "--" ? CrplCore.STATEMENT.DELETE : CrplCore.STATEMENT.EXISTS));
				c = new Command(s, t.line);
				c.name = w.Substring(2);
			} else {
				CrplCore.Data v = ParseValue(w, t.line);
				if (v != null) {
					c = new Command(CrplCore.STATEMENT.PUSH, t.line);
					c.data = v;
				} else {
					CrplCore.STATEMENT s;
					if (!words.TryGetValue(w.ToUpperInvariant(), out s)) {
						throw new CompileException(t.line, "Unknown word: " + w);
					}
					c = new Command(s, t.line);
				}
			}

			int index = commands.Count;
			commands.Add(c);
			switch (c.statement) {
			case CrplCore.STATEMENT.IF:
			case CrplCore.STATEMENT.DO:
			case CrplCore.STATEMENT.WHILE:
			case CrplCore.STATEMENT.ONCE:
				open.Add(index);
				break;
			// For "x if A else B endif", IF jumps to ELSE when false, and ELSE then replaces IF on
			// the open stack so ENDIF patches ELSE's jump. A second ELSE fails because the top is
			// no longer IF.
			case CrplCore.STATEMENT.ELSE:
				Expect(commands, open, t.line, CrplCore.STATEMENT.IF, "else");
				commands[Top(open)].jump = index;
				open[open.Count - 1] = index;
				break;
			case CrplCore.STATEMENT.ENDIF:
				if (open.Count == 0 || (commands[Top(open)].statement != CrplCore.STATEMENT.IF && commands[Top(open)].statement != CrplCore.STATEMENT.ELSE)) {
					throw new CompileException(t.line, "endif without if");
				}
				commands[Pop(open)].jump = index;
				break;
			// DO and LOOP point at each other: DO skips past LOOP when the loop does not run, and
			// LOOP jumps back to just after DO.
			case CrplCore.STATEMENT.LOOP:
				Expect(commands, open, t.line, CrplCore.STATEMENT.DO, "loop");
				int doIndex = Pop(open);
				commands[doIndex].jump = index;
				c.jump = doIndex;
				PatchBreaks(commands, breaks, doIndex, index);
				break;
			case CrplCore.STATEMENT.REPEAT:
				Expect(commands, open, t.line, CrplCore.STATEMENT.WHILE, "repeat");
				// REPEAT keeps WHILE's index in its jump for now, until ENDWHILE reads it back and
				// replaces it with its own index.
				c.jump = Top(open);
				open[open.Count - 1] = index;
				break;
			case CrplCore.STATEMENT.ENDWHILE:
				Expect(commands, open, t.line, CrplCore.STATEMENT.REPEAT, "endwhile");
				int repeatIndex = Pop(open);
				int whileIndex = commands[repeatIndex].jump;
				commands[repeatIndex].jump = index;
				c.jump = whileIndex;
				// After this, REPEAT jumps past ENDWHILE when its condition is false, and ENDWHILE
				// jumps back to just after WHILE so the condition runs again.
				PatchBreaks(commands, breaks, whileIndex, index);
				break;
			case CrplCore.STATEMENT.ENDONCE:
				Expect(commands, open, t.line, CrplCore.STATEMENT.ONCE, "endonce");
				commands[Pop(open)].jump = index;
				break;
			case CrplCore.STATEMENT.BREAK:
				int loop = -1;
				// Searches outward past IF, ELSE and ONCE blocks to the innermost loop. For an
				// open REPEAT, the loop's start is the WHILE index it holds.
				for (int i = open.Count - 1; i >= 0 && loop < 0; i--) {
					CrplCore.STATEMENT s = commands[open[i]].statement;
					if (s == CrplCore.STATEMENT.DO) {
						loop = open[i];
					} else if (s == CrplCore.STATEMENT.WHILE || s == CrplCore.STATEMENT.REPEAT) {
						loop = s == CrplCore.STATEMENT.REPEAT ? commands[open[i]].jump : open[i];
					}
				}
				if (loop < 0) {
					throw new CompileException(t.line, "break outside a loop");
				}
				// The name is "DO" or "WHILE", which tells the interpreter whether loop bounds
				// must be dropped.
				c.name = commands[loop].statement.ToString();
				if (!breaks.ContainsKey(loop)) {
					breaks[loop] = new List<int>();
				}
				breaks[loop].Add(index);
				break;
			}
		}
		CloseBody(commands, open);
		// With no functions, no EOS has been added yet, so the main body gets one at the end.
		if (inMain) {
			commands.Add(new Command(CrplCore.STATEMENT.EOS, lastLine));
		}
		foreach (Command call in calls) {
			if (!funcTable.ContainsKey(call.name)) {
				throw new CompileException(call.lineNumber, "Unknown function: " + call.name);
			}
			// A call's jump is its function's FUNC index, as stored in funcTable.
			call.jump = funcTable[call.name];
		}
	}

	static int Top(List<int> open) {
		return open[open.Count - 1];
	}

	static int Pop(List<int> open) {
		int i = open[open.Count - 1];
		open.RemoveAt(open.Count - 1);
		return i;
	}

	static void Expect(List<Command> commands, List<int> open, int line, CrplCore.STATEMENT opener, string word) {
		if (open.Count == 0 || commands[Top(open)].statement != opener) {
			throw new CompileException(line, word + " without " + opener.ToString().ToLowerInvariant());
		}
	}

	static void PatchBreaks(List<Command> commands, Dictionary<int, List<int>> breaks, int loop, int end) {
		if (breaks.ContainsKey(loop)) {
			foreach (int b in breaks[loop]) {
				commands[b].jump = end;
			}
			breaks.Remove(loop);
		}
	}

	// A block still open at the end of a body fails at the line that opened it.
	static void CloseBody(List<Command> commands, List<int> open) {
		if (open.Count > 0) {
			Command c = commands[Top(open)];
			throw new CompileException(c.lineNumber, "Unclosed block: " + c.statement.ToString().ToLowerInvariant());
		}
	}
}
