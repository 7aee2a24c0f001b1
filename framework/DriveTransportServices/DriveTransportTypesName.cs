// Files that import only DriveTransportServices name the types as DriveTransportTypes.X.
global using DriveTransportTypes = DriveTransportServices.DriveTransportTypes;
