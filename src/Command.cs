// One compiled CRPL command: its statement, the line it came from, and what it carries.
public class Command {
	public CrplCore.STATEMENT statement;
	public int lineNumber;
	// The value a PUSH pushes.
	public CrplCore.Data data;
	// The variable or function a command names.
	public string name;
	// Where a block command goes on: the matching ELSE/ENDIF/LOOP/REPEAT/ENDWHILE/ENDONCE, or a
	// function's first command for CALL.
	public int jump = -1;

	public Command(CrplCore.STATEMENT statement, int lineNumber) {
		this.statement = statement;
		this.lineNumber = lineNumber;
	}
}
