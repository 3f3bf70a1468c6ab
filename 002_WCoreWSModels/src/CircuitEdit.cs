/*
 * Pairs a circuit with its steps; the constructor creates both, so neither starts null.
 */
namespace WCoreWS.Models;

public class CircuitEdit
{
    public Circuit2 circuit { get; set; }
    public List<Circuitstep2> steps { get; set; }

    public CircuitEdit()
    {
        circuit = new Circuit2();
        steps = new List<Circuitstep2>();
    }
}
