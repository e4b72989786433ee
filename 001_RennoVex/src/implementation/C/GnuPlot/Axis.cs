namespace RennoVex.GnuPlot {
    public enum AxisType {
        X,
        Y,
        Z
    }
}
