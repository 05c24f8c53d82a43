@echo off
net stop Jalnelio
