using System;
using System.Collections.Generic;
using UnityEngine;

// The interpreter's statements about the game around a script.
public partial class CrplCore {
	// Moves the core's unit toward the head of its queued moves.
	void UpdateMovement() {
	}

	int ExecuteGame(Command c, int next) {
		traceQueue.Enqueue("WARNING: Not available here: " + c.statement + " at line " + c.lineNumber);
		return next;
	}
}
