namespace PrilaVex
{
}
